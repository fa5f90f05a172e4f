using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Events;

namespace MelveNex.UI.InputControls.GlobalInputActions
{
    /// <summary>
    /// Raises the app-wide select events: SelectStartedEvent when the primary pointer is pressed
    /// (left mouse button, or a touch, which Unity reports as the left mouse button) and
    /// SelectEndedEvent when it is released, wherever the pointer is.
    /// </summary>
    public class GlobalInputActionManager : MonoBehaviour
    {
        private static GlobalInputActionManager _instance;

        /// <summary>
        /// Found lazily on first use and cached after that.
        /// </summary>
        public static GlobalInputActionManager Instance =>
            _instance ??= SingletonComponents.FindInstance<GlobalInputActionManager>();

        public UnityEvent SelectStartedEvent = new UnityEvent();
        public UnityEvent SelectEndedEvent = new UnityEvent();

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                SelectStartedEvent.Invoke();
            }

            if (Input.GetMouseButtonUp(0))
            {
                SelectEndedEvent.Invoke();
            }
        }
    }
}
