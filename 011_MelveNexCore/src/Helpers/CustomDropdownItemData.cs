/*
 * A serializable class whose one field holds a Texture2D icon.
 */
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    [System.Serializable]
    public class CustomDropdownItemData
    {
        public Texture2D icon;
    }
}
