/*
 * Unity component exposing the space box that the space constructor looks up.
 */
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Space
{
    public class SpaceHelperComponent : MonoBehaviour
    {
        public SpaceBox box;
    }
}
