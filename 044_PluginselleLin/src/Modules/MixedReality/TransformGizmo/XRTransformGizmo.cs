/*
 * Keeps a set of move, rotate and scale handles hovering between a target object and an anchor
 * near the camera or the left controller. Setting TargetTransform points every child
 * ObjectManipulator at the target and shows or hides the gizmo root. Setting Type shows only the
 * matching handle. Start must run before a target is set, because Start collects the manipulators
 * and hooks their start and end events to the two action lists, which also keep a shared count of
 * ongoing manipulations.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Plugins.elleLin.Core;
using Plugins.elleLin.Modules.MixedReality.XRTips;
using UnityEngine;

namespace Plugins.elleLin.Modules.MixedReality.TransformGizmo {
    public class XRTransformGizmo : MonoBehaviour {
        public GameObject gizmosParent;
        public GameObject moveGizmo;
        public GameObject rotateGizmo;
        public GameObject scaleGizmo;

        public GizmoAnchorMode anchorMode = GizmoAnchorMode.LeftController;

        [Range(0f, 1f)] public float normalizedGizmoDistanceFromTarget = 0.9f;

        [Range(0.2f, 1f)] public float minimumDistanceFromCamera = 0.25f;

        public Vector3 controllerNearPointOffset = new Vector3(0.1f, 0.1f, 0);

        ObjectManipulator[] _objectManipulators;
        Transform _targetTransform;
        TransformGizmoType _type;
        MeshFilter[] _targetMeshFilters;

        public Transform TargetTransform {
            get => _targetTransform;
            set {
                _targetTransform = value;

                // Assigning before Start has filled _objectManipulators throws a
                // NullReferenceException.
                foreach (ObjectManipulator objectManipulator in _objectManipulators)
                    objectManipulator.HostTransform = value;

                Active = _targetTransform != null;

                // Mesh filters are cached only for a non-null target; the old array is kept but
                // not read while the gizmo is inactive.
                if (_targetTransform != null)
                    _targetMeshFilters = _targetTransform.GetComponentsInChildren<MeshFilter>();
            }
        }

        bool Active {
            get => gizmosParent.activeSelf;
            set => gizmosParent.SetActive(value);
        }

        public TransformGizmoType Type {
            get => _type;
            set {
                _type = value;
                // Publishes to shared state whether no gizmo type is selected.
                UserManipulatingObjects.XRTransformGizmoTypeIsNone = value == TransformGizmoType.None;

                SwitchGameObjects(value);
            }
        }

        Transform _mainCameraTransform;

        public readonly List<Action> ActionsOnManipulationEnded = new List<Action>();
        public readonly List<Action> ActionsOnManipulationStarted = new List<Action>();

        void Start() {
            if (Camera.main == null) throw new Exception("Camera.main is null.");
            _mainCameraTransform = Camera.main.transform;

            // Passing true includes inactive children, so manipulators under hidden handles are
            // found too.
            _objectManipulators = GetComponentsInChildren<ObjectManipulator>(true);
            gizmosParent.SetActive(false);

            // Each start raises the shared count and each end lowers it, so the count stays
            // balanced only if every start gets an end.
            ActionsOnManipulationStarted.Add(() => UserManipulatingObjects.ManipulatingCount++);
            ActionsOnManipulationEnded.Add(() => UserManipulatingObjects.ManipulatingCount--);

            foreach (ObjectManipulator objectManipulator in _objectManipulators) {
                objectManipulator.OnManipulationStarted.AddListener(_ => DoActionsOnManipulationStarted());
                objectManipulator.OnManipulationEnded.AddListener(_ => DoActionsOnManipulationEnded());
            }
        }

        Transform LeftPointerTransform => MixedRealityInterface.LeftPointerProxyTransform;

        void Update() {
            // Visibility follows the target each frame, so a destroyed target hides the gizmo on
            // the next Update.
            Active = TargetTransform != null;
            if (!Active) return;

            // The target point is the world centre of the cached meshes, not the transform's
            // pivot.
            Vector3 targetPosition = GameObjectsUtilities.WorldCenterOfAllMeshes(in _targetMeshFilters);

            Vector3 anchorPosition;
            switch (anchorMode) {
                case GizmoAnchorMode.Camera:
                    anchorPosition = _mainCameraTransform.position +
                                     _mainCameraTransform.forward * minimumDistanceFromCamera;
                    break;
                case GizmoAnchorMode.LeftController:
                    // The offset's x, y and z run along the pointer's forward, up and right axes;
                    // the default (0.1, 0.1, 0) puts the anchor 0.1 ahead of and 0.1 above the
                    // pointer.
                    anchorPosition = LeftPointerTransform.position +
                                     LeftPointerTransform.forward * controllerNearPointOffset.x +
                                     LeftPointerTransform.up * controllerNearPointOffset.y +
                                     LeftPointerTransform.right * controllerNearPointOffset.z;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Linear interpolation from target to anchor. At 0.9, a target at (0,0,0) and an
            // anchor at (0,0,2) put the gizmo at (0,0,1.8).
            transform.position =
                targetPosition + normalizedGizmoDistanceFromTarget * (anchorPosition - targetPosition);
        }

        void DoActionsOnManipulationStarted() {
            foreach (Action action in ActionsOnManipulationStarted)
                action.Invoke();
        }

        void DoActionsOnManipulationEnded() {
            foreach (Action action in ActionsOnManipulationEnded)
                action.Invoke();
        }

        void SwitchGameObjects(TransformGizmoType newType) {
            List<GameObject> gameObjects = new List<GameObject> {
                moveGizmo, rotateGizmo, scaleGizmo
            };

            // All handles are switched off first, so at most one is active; None leaves all three
            // off.
            foreach (GameObject gameObject in gameObjects)
                gameObject.SetActive(false);

            switch (newType) {
                case TransformGizmoType.Move:
                    moveGizmo.SetActive(true);
                    break;
                case TransformGizmoType.Rotate:
                    rotateGizmo.SetActive(true);
                    break;
                case TransformGizmoType.Scale:
                    scaleGizmo.SetActive(true);
                    break;
            }
        }
    }
}
