using UnityEngine;
using static Plugins.elleLin.Modules.MixedReality.MixedRealityInterface;

namespace Plugins.elleLin.API
{
    /// <summary>
    /// Static facade over the shared transform gizmo; it keeps no state of its own, so every read
    /// and write goes straight to XRTransformGizmo.
    /// </summary>
    public static class SelectionMRTK
    {
        #region XR TRANSFORM GIZMO

        /// <summary>
        /// If you see this error:
        /// "The given game object is not recognized as a focusable item because its layer is not within FocusProvider's Global Pointer Focus Mask."
        /// That means:
        /// Make sure the GameObject (or its parent) is on the correct layer:
        /// Project Settings -> MRTK -> Input Focus Framework -> Focus Settings -> Focus Mask
        /// Add the layer of this object to the Focus mask
        /// </summary>
        public static Transform XRTransformGizmoTarget
        {
            // Reads return whatever the gizmo currently holds, including a target set from
            // elsewhere.
            get => XRTransformGizmo.TargetTransform;
            set => XRTransformGizmo.TargetTransform = value;
        }
        #endregion
    }
}
