/*
 * Each frame, rebuilds the shared lists of keys pressed and released that frame by polling every
 * KeyCode through Unity's legacy Input API; MixedRealityKeyboardHelpers later reads these lists to
 * forward key events to the focused text field.
 */
using UnityEngine;

namespace MelveNex.UI.MixedReality.KeyboardInput
{
    public class KeyboardInputUpdater : MonoBehaviour
    {
        public bool logKeyUpAndDown;

        void Update()
        {
            // The lists are cleared first so they only ever hold transitions from this frame.
            MixedRealityKeyboardHelpers.KeysDownThisFrame.Clear();
            MixedRealityKeyboardHelpers.KeysUpThisFrame.Clear();

            foreach(var keyCode in MixedRealityKeyboardHelpers.KeyCodes)
            {
                if(Input.GetKeyDown(keyCode))
                {
                    MixedRealityKeyboardHelpers.KeysDownThisFrame.Add(keyCode);
                }

                if(Input.GetKeyUp(keyCode))
                {
                    MixedRealityKeyboardHelpers.KeysUpThisFrame.Add(keyCode);
                }
            }

            // When set in the inspector, logs every key transition collected above.
            if(logKeyUpAndDown)
            {
                foreach(var keyCode in MixedRealityKeyboardHelpers.KeysDownThisFrame)
                {
                    Debug.Log($"{keyCode} key down");
                }

                foreach(var keyCode in MixedRealityKeyboardHelpers.KeysUpThisFrame)
                {
                    Debug.Log($"{keyCode} key up");
                }
            }
        }
    }
}
