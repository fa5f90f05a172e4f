/*
 * Exposes tracking state from the mixed-reality layer and MRTK as static read-only queries, and
 * works out where a sketch stroke point should go. Unknown positions come back as the shared
 * DefaultPosition sentinel, which callers test with IsPositionValid. The sketch point follows the
 * MRTK primary pointer's cursor when sketching onto meshes or manipulating a plane, and otherwise
 * comes from the mouse, a single touch or the primary pointer, depending on the platform.
 */
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.PrimalAppState;
using Plugins.elleLin.Core;
using Plugins.elleLin.Modules.MixedReality;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using Input = UnityEngine.Input;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNexContent = MelveNex.Core.Data.MelveNexContent;

namespace Plugins.elleLin.API
{
    public static class TrackingAPI
    {
        #region Position

        private static readonly Vector3 DefaultPosition = MixedRealityInterface.DefaultPosition;

        public static bool IsPositionValid(Vector3 position)
        {
            // Any position equal to DefaultPosition, within Unity's Vector3 equality tolerance,
            // counts as invalid, including a real point that happens to lie there.
            return position != DefaultPosition;
        }

        #endregion // Position

        #region NUMBER and TYPE of CONTROLLER

        public static int ControllerCount => MixedRealityInterface.ControllerCount;
        public static Tracking.ControllerType ControllerType => MixedRealityInterface.ControllerType;

        #endregion // NUMBER and TYPE of CONTROLLER

        #region TRANSFORM REFERENCES

        public static Transform LeftControllerTransform => MixedRealityInterface.LeftPointerProxyTransform;
        public static Transform RightControllerTransform => MixedRealityInterface.RightPointerProxyTransform;
        public static Transform PrimaryPointerTransform => MixedRealityInterface.PrimaryPointerProxyTransform;

        #endregion // TRANSFORM REFERENCES

        #region CURSOR

        /// <summary>
        /// Returns the position of the cursor with respect to
        /// the core camera space(Camera space in ClusterPointingVR).
        /// </summary>
        private static Vector3 GetCursorPosition()
        {
            // Position of the current primary pointer's cursor, or DefaultPosition when there is none.
            var cursor = CoreServices.FocusProvider.PrimaryPointer?.BaseCursor;
            return cursor != null ? cursor.Position : MixedRealityInterface.DefaultPosition;
        }

        public static void DisableGazePointer()
        {
            PointerUtils.SetGazePointerBehavior(PointerBehavior.AlwaysOff);
        }

        #endregion // CURSOR

        #region SKETCH

        private static Camera Camera => MelveNexScene.MainCamera;

        /// <summary>
        /// Reads the first touch and would fail with no touches, so it is only read after checking
        /// there is exactly one; z is 0.
        /// </summary>
        private static Vector3 TouchPosition => Input.touches[0].position;

        private static float SketchPenDistance =>
            MelveNexContent.Annotations.AnnotationSketchBlock.PenDistance;

        /// <summary>
        /// Returns the position of the sketching point source in core space(camera space in ClusterPointingVR).
        /// Sketching point source depends on the platform.
        /// </summary>
        public static Vector3 GetWorldPositionOfSketchingPointSource()
        {
            // True when sketches are cast onto meshes or the last selected sketch block is in
            // plane-manipulation mode; a null block fails the property pattern.
            bool fetchCursorPosition =
                MelveNexContent.Annotations.AnnotationSketchBlock.CastToMesh ||
                GlobalAppState.GlobalSelector.LastSelectedSketchBlock is { ActivePenMode: MelveNexContent.Annotations.PenMode.ManipulatePlane };

            // Otherwise the z given to ScreenToWorldPoint is a distance from the camera, so with a
            // pen distance of 0.5 the desktop or single-touch point sits 0.5 units along the view
            // ray; CAVE puts it that far along the primary pointer's forward, zero or several
            // touches give DefaultPosition, and any other platform throws.
            if (fetchCursorPosition) return GetCursorPosition();
            
            // The sketching point source needs to be OUTSIDE the plane.
            return AppConfig.Platform switch
            {
                Platform.Desktop => Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
                    Input.mousePosition.y, SketchPenDistance)),
                Platform.Smartphone => Input.touches.Length == 1
                    ? Camera.ScreenToWorldPoint(new Vector3(TouchPosition.x, TouchPosition.y, SketchPenDistance))
                    : DefaultPosition,
                Platform.CAVE => PrimaryPointerTransform.position + SketchPenDistance * PrimaryPointerTransform.forward,
                _ => throw new System.ArgumentOutOfRangeException()
            };
        }

        #endregion // SKETCH
    }
}
