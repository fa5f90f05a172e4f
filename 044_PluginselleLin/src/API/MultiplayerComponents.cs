/*
 * Reads the pose of the MRTK focus provider's primary pointer and its cursor, and recolours a
 * hover light when the given object carries one.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Plugins.elleLin.API {
    public static class MultiplayerComponents {
        public static void TrySetColorOnHoverLight(Color oldColor, Color color, GameObject gameObject) {
            HoverLight hoverLight = gameObject.GetComponent<HoverLight>();
            // An object without a HoverLight is skipped silently.
            if (hoverLight == null) return;
            hoverLight.Color = color;
        }

        public static (Vector3 position, Quaternion rotation) GetControllerPositionAndRotationFromMRTK() {
            // The position comes from the cursor object, while the rotation is the pointer's own.
            Vector3 position = CoreServices.FocusProvider.PrimaryPointer.BaseCursor.GameObjectReference.transform.position;
            Quaternion rotation = CoreServices.FocusProvider.PrimaryPointer.Rotation;
            return (position, rotation);
        }
        
        /// <summary>
        /// Check this before calling the getters in this class, because they dereference the
        /// primary pointer with no null checks.
        /// </summary>
        public static bool CheckMRTKIsReadyToSendPosition() {
            bool mrtkPrimaryPointerNotNull = CoreServices.FocusProvider.PrimaryPointer != null;
            bool mrtkPrimaryPointerHasACursorTarget =
                CoreServices.FocusProvider.PrimaryPointer?.Result.CurrentPointerTarget != null;
            return mrtkPrimaryPointerNotNull && mrtkPrimaryPointerHasACursorTarget;
        }

        public static (Vector3 startPoint, Vector3 cursorPosition) GetPointerPositionsFromMRTK() {
            // The start point is where the pointer ray begins, and the cursor position is where it
            // currently lands.
            Vector3 startPoint = CoreServices.FocusProvider.PrimaryPointer.Result.StartPoint;
            Vector3 cursorPosition = CoreServices.FocusProvider.PrimaryPointer.BaseCursor.GameObjectReference.transform.position;
            return (startPoint, cursorPosition);
        }
    }
}
