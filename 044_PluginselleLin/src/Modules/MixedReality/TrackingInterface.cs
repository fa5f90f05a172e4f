/*
 * Returns a hand's pointer proxy transform and its cursor position, falling back to a shared
 * default position. On the mixed reality platform, the cursor comes from the first detected
 * controller matching that hand. Elsewhere it comes from the focus provider's primary pointer.
 */
using MelveNex.Core.Data;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Plugins.elleLin.Modules.MixedReality
{
    public static class TrackingInterface
    {
        private static readonly Vector3 DefaultPosition = MixedRealityInterface.DefaultPosition;
        
        public static Transform GetControllerProxyTransform(Handedness handedness)
        {
            switch (handedness)
            {
                case Handedness.Left:
                    return MixedRealityInterface.LeftPointerProxyTransform;
                case Handedness.Right:
                    return MixedRealityInterface.RightPointerProxyTransform;
                // Only Left and Right have a proxy, so Both, Any and the other values return null
                // for callers to check.
                case Handedness.None:
                case Handedness.Other:
                case Handedness.Any:
                case Handedness.Both:
                default:
                    return null;
            }
        }

        public static Vector3 GetCursorPosition(Handedness handedness)
        {
            if (AppConfig.Platform == Platform.MixedReality)
            {
                foreach (var controller in CoreServices.InputSystem.DetectedControllers)
                {
                    if (controller.ControllerHandedness == handedness)
                    {
                        // Only the first pointer of the first matching controller is read, and a
                        // null cursor gives the default instead of trying another controller.
                        var cursor = controller.InputSource.Pointers[0].BaseCursor;
                        return cursor != null ? cursor.Position : DefaultPosition;
                    }
                }
                return DefaultPosition;
            }
            
            // Any exception here, such as one from a missing primary pointer or cursor, returns
            // the default position.
            try
            {
                return CoreServices.FocusProvider.PrimaryPointer.BaseCursor.Position;
            }
            catch
            {
                return DefaultPosition;
            }
        }
    }
}
