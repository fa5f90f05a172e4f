/*
 * Simulates a user pressing a UI Toolkit element with a pointer-down and pointer-up pair at the
 * centre of its world bounds. Activate waits for the app to settle, then until the element is open
 * and is hit by a pick at its centre. It then sends the two events a frame apart, waits to settle
 * again and runs per-element follow-ups.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;
using MelveNex.Core.MelveNexRoutines.Helpers;
using WelveNia;

namespace MelveNex.Testing.Helpers
{
    public static class InputSimulation
    {
        private static VisualElement _elementToActivate;

        private static Touch NewTouch(TouchPhase phase, VisualElement element)
        {
            // Indirect touch with no movement at the element's centre, the same point the pick
            // check uses.
            return new Touch { type = TouchType.Indirect, phase = phase, tapCount = 1, rawPosition = element.worldBound.center, position = element.worldBound.center, deltaPosition = Vector2.zero };
        }

        /// <summary>
        /// Activate a visual element, e.g press a button or check a toggle.
        /// <para> Virtual clicks are synthesized by sending pointer events to the visual element. </para>
        /// </summary>
        public static async Task Activate(VisualElement element, int delay = 1000)
        {
            if (element == null)
            {
                Debug.LogError("Cannot activate null element.");
                return;
            }

            _elementToActivate = element;
            
            Debug.Log($"Activating element " + element.name);
            
            // Wait until other operations are done before activating something.
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10, delay);   

            // Throws WaitedTooLongException if the element stays closed or covered past the frame
            // limit, so no events are sent.
            await WaitUntilCanBeActivated(element);

            element.SendEvent(PointerEventBase<PointerDownEvent>.GetPooled(NewTouch(TouchPhase.Began, element)));
            // Press and release go out on separate frames.
            await Task.Yield();
            element.SendEvent(PointerEventBase<PointerUpEvent>.GetPooled(NewTouch(TouchPhase.Ended, element)));
            await Task.Yield();

            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10, delay);   
            await InputSimulationSpecialCases.HandleSpecialCases(element);
        }

        private static bool CanBeActivated(VisualElement element)
        {
            return IsParentOfPickedElementWhenPickingCenter(element);
        }

        private static bool IsParentOfPickedElementWhenPickingCenter(VisualElement element, int generationsToCheck = 32)
        {
            // Pick returns the topmost element under the point; null when the element has no panel
            // or nothing is hit there.
            VisualElement currentNode = element?.panel?.Pick(element.worldBound.center);

            if (currentNode == null)
            {
                return false;
            }

            // Walks up from the picked element: true if the target is it or one of its first 32
            // ancestors, so a hit on a child label still counts for its button.
            for (int i = 0; i < generationsToCheck; i++)
            {
                if (currentNode == null)
                {
                    return false;
                }
                else if (currentNode == element)
                {
                    return true;
                }
                else
                {
                    currentNode = currentNode.parent;
                }
            }

            return false;
        }

        private static async Task<int> WaitUntilCanBeActivated(VisualElement element, int maxFramesToWait = 120)
        {
            int framesWaited = 0;

            // Only this element type has IsClosed; other elements go straight to the pick check.
            if (element is WelveNixVisualElement leElement && leElement.IsClosed)
            {
                try
                {
                    framesWaited = await Async.WaitUntilTrue(() => !leElement.IsClosed, maxFramesToWait);
                }
                catch (WaitedTooLongException)
                {
                    // Rethrows with a message naming the element and the condition that timed out.
                    throw new WaitedTooLongException($"Cannot activate element {element.name} because it is closed.");
                }
            }

            if (!IsParentOfPickedElementWhenPickingCenter(element))
            {
                try
                {
                    // The second wait gets only the frames left of the limit: 40 spent waiting to
                    // open leaves 80 of the default 120.
                    framesWaited += await Async.WaitUntilTrue(() => CanBeActivated(element), maxFramesToWait - framesWaited);
                }
                catch (WaitedTooLongException)
                {
                    throw new WaitedTooLongException($"Cannot activate element {element.name} because it is not pickable in the expected location.");
                }
            }

            return framesWaited;
        }

        [System.Obsolete("Use `Activate` instead.")]
        internal static void ClickButton(Button button)
        {
            // Sends a navigation submit instead of pointer events, with no waits and no pick
            // check.
            button.SendEvent(new NavigationSubmitEvent { target = button });
        }
    }
}
