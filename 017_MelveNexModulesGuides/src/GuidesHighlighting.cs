/*
 * Tracks which visual elements carry the guide highlight style class, swaps that set for a new one
 * on request, and forwards world-object highlighting to an action set from outside.
 * HighlightedElements is the record of what is currently styled; Highlight and RemoveHighlight
 * keep it and the class in step and ignore null or repeated elements.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data;
using UnityEngine.UIElements;

namespace MelveNex.Modules.Guides
{
    internal static class GuidesHighlighting
    {
        private const string HighlightClassName = "highlightElement-petrol-bright";
        private static readonly List<VisualElement> ElementsToHighlight = new List<VisualElement>();
        private static readonly List<VisualElement> HighlightedElements = new List<VisualElement>();
        private static readonly List<VisualElement> ElementsToRemoveHighlight = new List<VisualElement>();
        public static System.Action<MelveNexWorldInteractableData> HighlightGuideTargetAction;
        private static MelveNexWorldInteractableData _lastHighlightedWorldInteractable;

        private static void Highlight(VisualElement element)
        {
            if (element == null)
                return;

            if (HighlightedElements.Contains(element))
                return;

            element.AddToClassList(HighlightClassName);
            HighlightedElements.Add(element);
        }

        private static void RemoveHighlight(VisualElement element)
        {
            if (element == null)
                return;

            if (!HighlightedElements.Contains(element))
                return;

            element.RemoveFromClassList(HighlightClassName);
            HighlightedElements.Remove(element);
        }

        /// <summary>
        /// Highlights the specified visual elements and the specified extra visual elements.
        /// </summary>
        /// <param name="element">The main visual element to highlight.</param>
        /// <param name="extraElements">An array of additional visual elements to highlight. Can be null.</param>
        internal static void HighlightVisualElements(VisualElement element, VisualElement[] extraElements = null)
        {
            ElementsToHighlight.Clear();

            if (element != null)
                ElementsToHighlight.Add(element);
            if (extraElements != null)
                ElementsToHighlight.AddRange(extraElements);

            // Returns early when the requested elements match the highlighted ones in the same
            // order; the same elements in another order are removed and applied again.
            if (ElementsToHighlight.SequenceEqual(HighlightedElements))
                return;

            ElementsToRemoveHighlight.Clear();

            // Iterates a copy because RemoveHighlight removes from HighlightedElements, and
            // changing a list while enumerating it would throw.
            ElementsToRemoveHighlight.AddRange(HighlightedElements);

            foreach (var elementToRemove in ElementsToRemoveHighlight)
                RemoveHighlight(elementToRemove);

            foreach (var elementToHighlight in ElementsToHighlight)
                Highlight(elementToHighlight);
        }

        /// <summary>
        /// Highlight the specified worldInteractable.
        /// </summary>
        /// <param name="worldInteractable">The world interactable to highlight.</param>
        internal static void HighlightWorldInteractable(MelveNexWorldInteractableData worldInteractable)
        {
            // Invokes the action even when the data is null, so the assigned handler decides what
            // a null target means; the action has to be assigned before this is called.
            HighlightGuideTargetAction.Invoke(worldInteractable);
        }
    }
}
