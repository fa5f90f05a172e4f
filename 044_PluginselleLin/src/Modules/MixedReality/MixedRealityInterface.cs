using System.Linq;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Plugins.elleLin.Core;
using Plugins.elleLin.Modules.MixedReality.TransformGizmo;
using Plugins.elleLin.Modules.MixedReality.XRTips;
using UnityEngine;

namespace Plugins.elleLin.Modules.MixedReality
{
    /// <summary>
    /// Holds the mixed-reality pieces the rest of the program reads: the shared transform gizmo,
    /// the controller tooltips, the number and kind of tracked controllers, and proxy transforms
    /// that follow the left, right and primary pointers.
    /// </summary>
    public static class MixedRealityInterface
    {
        /// <summary>
        /// Sentinel meaning "no usable position". It is finite so that comparing a position with
        /// it by equality works.
        /// </summary>
        public static readonly Vector3 DefaultPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

        static XRTransformGizmo _xrTransformGizmo;
        static float _xrTransformGizmoSize = 1f;

        static Transform _leftPointerProxy;
        static Transform _rightPointerProxy;
        static Transform _primaryPointerProxy;

        /// <summary>
        /// Collects the controller tooltips and takes the scene's transform gizmo (built when the
        /// scene holds none).
        /// </summary>
        public static void Start()
        {
            MixedRealityControllerTooltips.FindXRControllerTooltips();
            _xrTransformGizmo = FindOrBuildXRTransformGizmo();
        }

        /// <summary>
        /// The shared transform gizmo; found or built on first use when Start has not run.
        /// </summary>
        public static XRTransformGizmo XRTransformGizmo
        {
            get
            {
                if (_xrTransformGizmo == null)
                    _xrTransformGizmo = FindOrBuildXRTransformGizmo();
                return _xrTransformGizmo;
            }
        }

        /// <summary>
        /// Uniform scale of the transform gizmo, kept and applied to the gizmo when there is one.
        /// </summary>
        public static float XRTransformGizmoSize
        {
            get => _xrTransformGizmoSize;
            set
            {
                _xrTransformGizmoSize = value;
                if (_xrTransformGizmo != null)
                    _xrTransformGizmo.transform.localScale = Vector3.one * value;
            }
        }

        public static bool ShowControllerToolTips
        {
            get => MixedRealityControllerTooltips.Show;
            set => MixedRealityControllerTooltips.Show = value;
        }

        /// <summary>
        /// Number of tracked controllers held in the left or the right hand.
        /// </summary>
        public static int ControllerCount => HandControllers().Count();

        /// <summary>
        /// Hand when a tracked hand is among the controllers, MotionController when only motion
        /// controllers are tracked, None when nothing is.
        /// </summary>
        public static Tracking.ControllerType ControllerType
        {
            get
            {
                IMixedRealityController[] controllers = HandControllers().ToArray();
                if (controllers.Length == 0) return Tracking.ControllerType.None;
                return controllers.Any(controller => controller is IMixedRealityHand)
                    ? Tracking.ControllerType.Hand
                    : Tracking.ControllerType.MotionController;
            }
        }

        /// <summary>
        /// Proxy transforms follow their pointer's pose each time they are read; without a pointer
        /// they keep the last pose they had.
        /// </summary>
        public static Transform LeftPointerProxyTransform =>
            FollowPointer(ref _leftPointerProxy, "LeftPointerProxy", HandPointer(Handedness.Left));

        public static Transform RightPointerProxyTransform =>
            FollowPointer(ref _rightPointerProxy, "RightPointerProxy", HandPointer(Handedness.Right));

        public static Transform PrimaryPointerProxyTransform =>
            FollowPointer(ref _primaryPointerProxy, "PrimaryPointerProxy", CoreServices.FocusProvider?.PrimaryPointer);

        static System.Collections.Generic.IEnumerable<IMixedRealityController> HandControllers()
        {
            if (CoreServices.InputSystem == null) return Enumerable.Empty<IMixedRealityController>();
            return CoreServices.InputSystem.DetectedControllers.Where(controller =>
                controller.ControllerHandedness == Handedness.Left ||
                controller.ControllerHandedness == Handedness.Right);
        }

        static IMixedRealityPointer HandPointer(Handedness handedness)
        {
            IMixedRealityController controller =
                HandControllers().FirstOrDefault(c => c.ControllerHandedness == handedness);
            IMixedRealityPointer[] pointers = controller?.InputSource?.Pointers;
            return pointers != null && pointers.Length > 0 ? pointers[0] : null;
        }

        static Transform FollowPointer(ref Transform proxy, string name, IMixedRealityPointer pointer)
        {
            if (proxy == null)
            {
                proxy = new GameObject(name).transform;
                proxy.SetParent(MixedRealityPlayspace.Transform, false);
            }

            if (pointer != null)
                proxy.SetPositionAndRotation(pointer.Position, pointer.Rotation);

            return proxy;
        }

        static XRTransformGizmo FindOrBuildXRTransformGizmo()
        {
            XRTransformGizmo gizmo = Object.FindObjectOfType<XRTransformGizmo>(true);
            if (gizmo == null)
            {
                gizmo = new GameObject("XRTransformGizmo").AddComponent<XRTransformGizmo>();
                gizmo.gizmosParent = new GameObject("Gizmos");
                gizmo.gizmosParent.transform.SetParent(gizmo.transform, false);
                gizmo.moveGizmo = BuildGizmoHandle("MoveGizmo", gizmo.gizmosParent.transform);
                gizmo.rotateGizmo = BuildGizmoHandle("RotateGizmo", gizmo.gizmosParent.transform);
                gizmo.scaleGizmo = BuildGizmoHandle("ScaleGizmo", gizmo.gizmosParent.transform);
            }

            gizmo.transform.localScale = Vector3.one * _xrTransformGizmoSize;
            return gizmo;
        }

        static GameObject BuildGizmoHandle(string name, Transform parent)
        {
            GameObject handle = new GameObject(name);
            handle.transform.SetParent(parent, false);
            handle.AddComponent<ObjectManipulator>();
            handle.SetActive(false);
            return handle;
        }
    }
}
