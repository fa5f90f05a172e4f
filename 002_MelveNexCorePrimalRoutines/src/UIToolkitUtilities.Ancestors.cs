using UnityEngine.UIElements;

namespace MelveNex.Core.PrimalRoutines
{
    public static partial class UIToolkitUtilities
    {
        /// <summary>
        /// Walks up at most maxLevels parents and returns the first one of type T, or null; the
        /// element itself is never matched.
        /// </summary>
        public static T FirstAncestorOfType<T>(this VisualElement element, int maxLevels = 16) where T : VisualElement
        {
            var currentElement = element?.parent;
            for (var levels = 0; currentElement != null && levels < maxLevels; levels++)
            {
                if (currentElement is T ancestor) return ancestor;
                currentElement = currentElement.parent;
            }

            return null;
        }
    }
}
