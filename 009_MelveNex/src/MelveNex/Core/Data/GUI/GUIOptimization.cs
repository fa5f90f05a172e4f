using System;
using System.Collections.Generic;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI
{
    /// <summary>
    /// Helper class to make the GUI more optimized. It adds the possibility to take elements and move them to a "closed tree" so
    /// they don't exist in the visual dom. This way the UIToolkit runtime will not calculate their layout, and we can control their touchability and visible state even
    /// in disabled / enabled trees.
    /// </summary>
    public static class GUIOptimization
    {
        /// <summary>
        /// Elements moved here are detached from every open root, so layout is not computed for
        /// them; the root is never attached to a panel by this class.
        /// </summary>
        internal static readonly VisualElement ClosedTreeRoot = new VisualElement();
        /// <summary>
        /// Maps each closed element to the parent it had, so it can be put back later; an element
        /// has an entry only while it is closed.
        /// </summary>
        private static readonly Dictionary<VisualElement, VisualElement> RemovedElementsToParents = new Dictionary<VisualElement, VisualElement>();

        static GUIOptimization()
        {
            ClosedTreeRoot.name = "Closed";
        }

        /// <summary>
        /// Returns the parent of the element when the element was closed. 
        /// </summary>
        internal static VisualElement ParentWhenOpen(VisualElement closedElement)
        {
            // Only elements closed through this class are tracked; anything else logs an error and
            // yields null.
            if (RemovedElementsToParents.TryGetValue(closedElement, out var parent))
            {
                return parent;
            }

            Debug.LogError($"Element {closedElement} is not closed.");
            return null;
        }


        /// <summary>
        /// Takes the VisualElement from the tree and saves it in the removed elements dictionary. This way it can be restored later without losing its relative order.
        /// Note that it won't show an element closed by default. You might need to call element.Show() after calling element.Close() if its display is set to none.
        /// </summary>
        [Obsolete("Anything we want to move should be WelveNixVisualElement")]
        public static void Close(this VisualElement element)
        {
            RemoveFromTree(element);
        }

        /// <summary>
        /// Restores a visual element to the visual tree. Note it will be displayed always, no matter where it was closed or its display status. If you need
        /// to call element.Hide() again if it was hidden.
        /// </summary>
        [Obsolete("Anything we want to move should be WelveNixVisualElement")]
        public static void Open(this VisualElement element)
        {
            RestoreToTree(element);
        }

        internal static void Close(WelveNixVisualElement element)
        {
            RemoveFromTree(element);
        }


        internal static void Open(WelveNixVisualElement element)
        {
            RestoreToTree(element);
        }

        private static void RemoveFromTree(VisualElement element)
        {
            // Null input and elements with no parent are silently ignored, so closing a detached
            // element does nothing.
            if (element == null)
            {
                return;
            }

            if (element.parent == null)
            {
                return;
            }

            // Closing twice is refused, otherwise the recorded parent would be replaced by the
            // closed root itself.
            if (RemovedElementsToParents.ContainsKey(element))
            {
                Debug.LogWarning($"Element {element.name} is already closed.");
                return;
            }

            // The parent must be recorded before the move, because Add reparents the element and
            // changes element.parent.
            RemovedElementsToParents.Add(element, element.parent);
            ClosedTreeRoot.Add(element);
            // A closed element must not stay in the transition set, or it would keep being
            // processed while out of the tree.
            if (element is WelveNixVisualElement leElement && WelveNixVisualElement.TransitioningElements.Contains(leElement))
            {
                WelveNixVisualElement.TransitioningElements.Remove(leElement);
            }
        }

        private static void RestoreToTree(VisualElement element, bool show = true)
        {
            if (element == null)
            {
                return;
            }

            // Elements that were never closed are left where they are.
            if (!RemovedElementsToParents.ContainsKey(element))
            {
                return;
            }

            // An element already reattached elsewhere is not moved; it is only restored while it
            // sits under the closed root or has no parent.
            if (element.parent != null && element.parent != ClosedTreeRoot)
            {
                return;
            }

            var parent = RemovedElementsToParents[element];
            // The saved parent must itself still be in a tree, otherwise restoring would put the
            // element into a detached branch.
            if (parent.parent == null)
            {
                throw new ArgumentException(
                    $"Cannot restore element {element.name} because its target parent element {parent.name} is missing from the tree.");
            }

            // Display is forced on each restore (Flex by default), so any earlier hidden state is
            // lost.
            element.style.display = show ? DisplayStyle.Flex : DisplayStyle.None;
            // Add appends at the end of the parent's children, so the element comes back as the
            // last child.
            parent.Add(element);
            // Removing the entry last keeps the element marked as closed if the throw above fires.
            RemovedElementsToParents.Remove(element);
        }
    }
}
