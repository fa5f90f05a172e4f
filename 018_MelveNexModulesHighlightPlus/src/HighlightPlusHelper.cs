/*
 * Holds a scene reference to a HighlightEffect for the module to find.
 */
using HighlightPlus;
using UnityEngine;

namespace MelveNex.Modules.HighlightPlus
{
    internal class HighlightPlusHelper : MonoBehaviour
    {
        public HighlightEffect highlightEffect;
    }
}
