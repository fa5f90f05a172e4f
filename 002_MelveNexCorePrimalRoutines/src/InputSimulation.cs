/*
 * Simulates a tap on a UI Toolkit element. It sends a pointer-down event, yields once, then sends
 * a pointer-up event, both built from a synthetic touch at the centre of the element's world
 * bounds.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.PrimalRoutines
{
   public static class InputSimulation
   {
      /// <summary>
      /// A tap count of 1 and a zero delta describe a single stationary tap; the raw and current
      /// positions are both the centre of worldBound.
      /// </summary>
      private static Touch NewTouch(TouchPhase phase, VisualElement element) =>
         new Touch
         {
            type = TouchType.Indirect,
            phase = phase,
            tapCount = 1,
            rawPosition = element.worldBound.center,
            position = element.worldBound.center,
            deltaPosition = Vector2.zero
         };

      public static async Task Activate(VisualElement element)
      {
         if (element == null)
         {
            Debug.LogError("Cannot activate null element.");
            return;
         }

         Debug.Log($"Activating element {element.name}");
         element.SendEvent(PointerDownEvent.GetPooled(NewTouch(TouchPhase.Began, element)));
         // Defers the up event to a later continuation, so down and up are not sent in the same
         // synchronous step.
         await Task.Yield();
         element.SendEvent(PointerUpEvent.GetPooled(NewTouch(TouchPhase.Ended, element)));
      }
   }
}
