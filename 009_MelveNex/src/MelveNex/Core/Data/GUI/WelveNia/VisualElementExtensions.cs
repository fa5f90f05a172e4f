using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI.WelveNia
{
    public static class VisualElementExtensions
    {
        /// <summary>
        /// Time in milliseconds to fire the callback
        /// </summary>
        public static int LongPressTimeThresholdOnMs { private get; set; }

        /// <summary>
        /// Allowed range of movement in pixels, to fire the callback
        /// </summary>
        public static int LongPressRangeThresholdOnPixels { private get; set; }

        /// <summary>
        /// A recycled list row's button keeps its handler in userData, so the handler of the row's earlier item is removed.
        /// </summary>
        public static void ReplaceClickHandler(this Button button, Action onClick)
        {
            if (button.userData is Action previousClick) button.clicked -= previousClick;
            button.userData = onClick;
            button.clicked += onClick;
        }


        /// <summary>
        /// Registers the PointerDownEvent and does regular checks, if threshold was not exceeded, for the desired amount of milliseconds.
        /// This dispatches the provided callback.
        /// </summary>
        /// <param name="visualElement"></param>
        /// <param name="callbackOnPointerDown"></param>
        /// <param name="callbackOnPointerUp"></param>
        public static void RegisterCallbackOnLongPress(this VisualElement visualElement, Action callbackOnPointerDown,
            Action callbackOnPointerUp = null)
        {
            // State is shared by the three handlers registered here, one instance per call, so
            // each element tracks its own press.
            var isPointerDown = false;
            var pointerDownPosition = new Vector3();
            var pressId = 0;
            visualElement.RegisterCallback(async (PointerDownEvent evt) => {
                isPointerDown = true;
                var thisPress = ++pressId;
                pointerDownPosition = evt.position;
                // The delay is not cancelled; a release and new press within the threshold leaves
                // this wait pending, so the press counter below tells it apart from the newer press.
                await Task.Delay(LongPressTimeThresholdOnMs);
                // Cleared by a pointer up or by moving beyond the pixel range, either of which
                // cancels the long press.
                if (!isPointerDown || thisPress != pressId) return;
                callbackOnPointerDown();
            });
            // Moves are measured against the down position in panel space; with a range of 10, a
            // 12 pixel drift cancels.
            visualElement.RegisterCallback((PointerMoveEvent evt) => {
                if (!isPointerDown) return;
                var distanceToPointerDown = (evt.position - pointerDownPosition).magnitude;
                if (distanceToPointerDown > LongPressRangeThresholdOnPixels) isPointerDown = false;
            });
            // Only the pointer up handler goes to the parent, so a release outside this element
            // still ends the press.
            if (visualElement.name == "event-handler")
            {
                //just to catch the event
                visualElement = visualElement.parent;
            }

            visualElement.RegisterCallback((PointerUpEvent _) => {
                // Without a preceding long press state, up does nothing, so callbackOnPointerUp
                // only fires after a press that was not cancelled.
                if (!isPointerDown) return;
                isPointerDown = false;
                callbackOnPointerUp?.Invoke();
            });
        }

        /// <summary>
        /// Toggles the "transition-trigger" className
        /// triggerNumber to use a different className instead. Valid inputs are 0 and 1.
        ///
        /// this is useful for different CSS transition timings.
        /// </summary>
        /// <param name="visualElement"></param>
        /// <param name="triggerNumber">valid inputs are 0, 1 else exception is thrown</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static void ToggleTransitionTrigger(this VisualElement visualElement, int triggerNumber = 0)
        {
            switch (triggerNumber)
            {
                case 0:
                    visualElement.ToggleInClassList("transition-trigger");
                    break;
                case 1:
                    visualElement.ToggleInClassList("transition-trigger-1");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(triggerNumber), triggerNumber, null);
            }
        }

        /// <summary>
        /// Adds the "transition-trigger" className
        /// triggerNumber to use a different className instead. Valid inputs are 0 and 1.
        ///
        /// this is useful for different CSS transition timings.
        /// </summary>
        /// <param name="visualElement"></param>
        /// <param name="triggerNumber">valid inputs are 0, 1 else exception is thrown</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static void AddTransitionTrigger(this VisualElement visualElement, int triggerNumber = 0)
        {
            switch (triggerNumber)
            {
                case 0:
                    visualElement.AddToClassList("transition-trigger");
                    break;
                case 1:
                    visualElement.AddToClassList("transition-trigger-1");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(triggerNumber), triggerNumber, null);
            }
        }

        /// <summary>
        /// Removes the "transition-trigger" className
        /// triggerNumber to use a different className instead. Valid inputs are 0 and 1.
        ///
        /// this is useful for different CSS transition timings.
        /// </summary>
        /// <param name="visualElement"></param>
        /// <param name="triggerNumber">valid inputs are 0, 1 else exception is thrown</param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static void RemoveTransitionTrigger(this VisualElement visualElement, int triggerNumber = 0)
        {
            switch (triggerNumber)
            {
                case 0:
                    visualElement.RemoveFromClassList("transition-trigger");
                    break;
                case 1:
                    visualElement.RemoveFromClassList("transition-trigger-1");
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(triggerNumber), triggerNumber, null);
            }
        }
        
        /// <summary>
        /// Checks attachment, the style of this element and every ancestor, then overlap with the
        /// panel's rectangle.
        /// </summary>
        public static bool IsVisible(this VisualElement element)
        {
            // Opacity zero counts as hidden even though the element still takes layout space.
            static bool StyleIsVisible(VisualElement ve) =>
                ve.resolvedStyle.visibility != Visibility.Hidden &&
                ve.resolvedStyle.display != DisplayStyle.None &&
                ve.resolvedStyle.opacity > 0;

            if (element.panel == null) return false; //element is not attached

            if (!StyleIsVisible(element))
                return false; //element style isn't visible

            var parent = element.parent;
            while (parent != null)
            {
                if (!StyleIsVisible(parent))
                    return false; //parent isn't visible, so the element too

                parent = parent.parent;
            }

            // worldBound is in panel coordinates, so it can be compared with a rectangle starting
            // at the origin.
            var elementPositionInWorld = new Rect(element.worldBound.position, element.worldBound.size);

            var panelVisualTreeElement = element.panel.visualTree;
            var panelRectInWorld = new Rect(Vector2.zero, new Vector2(panelVisualTreeElement.resolvedStyle.width,
                panelVisualTreeElement.resolvedStyle.height));

            // Partial overlap counts as visible; an element entirely off panel returns false.
            return elementPositionInWorld.Overlaps(panelRectInWorld);
        }
    }
}
