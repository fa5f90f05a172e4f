/*
 * Moves, scales and rotates the selected content's space with one-finger and two-finger touch
 * gestures. Each frame, Update reads the touches, disables the space's mixed-reality manipulator,
 * and latches whether a pressed interactable was inside the space when the gesture began. Touches
 * are then cast onto a plane that faces the camera and passes through the space's origin, and the
 * change from the previous frame is applied. These steps must run in order, because each saves the
 * previous frame's values before overwriting them. The previous-frame state lives in static
 * fields, so all instances share it.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.RuntimeLevelDesign;
using Plugins.elleLin;
using Plugins.elleLin.API;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MelveNex.UI.InputControls.ControllerBehaviours
{
    public class TouchToTransform : MonoBehaviour
    {
        private static TouchToTransform _instance;
        /// <summary>
        /// Serialized so it can be seen in the inspector. The next frame compares against it to
        /// detect a change from two fingers to one.
        /// </summary>
        [SerializeField] private int touchCount;
        public bool applyMove = true;
        public bool applyScale = true;
        public bool applyRotate = true;
        private int _touchCountLastFrame;
        /// <summary>
        /// Positions and spans are set to negative infinity whenever there is no valid value.
        /// IsValid tests for that marker.
        /// </summary>
        private Vector2 _touch0Position = InvalidScreenPosition;
        private Vector2 _touch1Position = InvalidScreenPosition;
        private Vector2 _touchSpan = InvalidScreenPosition;
        private Vector3 _hit0Position = InvalidSpacePosition;
        private Vector3 _hit1Position = InvalidSpacePosition;
        private Vector3 _hitSpan = InvalidSpacePosition;
        private static Touch[] _touches;
        /// <summary>
        /// Minimum change, in world units for hits and in pixels for touch spans, before a gesture
        /// step is applied.
        /// </summary>
        private const float Tolerance = 0.001f;

        public static TouchToTransform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = SingletonComponents.FindInstance<TouchToTransform>();
                }

                return _instance;
            }
        }

        private static readonly Vector2 InvalidScreenPosition = Vector2.negativeInfinity;
        private static readonly Vector3 InvalidSpacePosition = Vector3.negativeInfinity;
        private static Vector3 _cameraPositionLastFrame = InvalidSpacePosition;
        private static Vector3 _hit0PositionLastFrame = InvalidSpacePosition;
        private static Vector3 _hitSpanLastFrame = InvalidSpacePosition;
        private static Vector2 _touchSpanLastFrame = InvalidScreenPosition;
        private static MelveNexSpace _targetSpace;
        private static Plane _plane;
        /// <summary>
        /// Once set, it stays true until ResetGestureState, even after the interactable is
        /// released. Move and scale only act while it is true.
        /// </summary>
        [SerializeField] private bool targetSpaceContainedPressedInteractableWhenGestureBegan;
        private bool _skipTransformation;

        private static bool IsValid(Vector2 screenPosition)
        {
            return !screenPosition.Equals(InvalidScreenPosition);
        }
        
        private static bool IsValid(Vector3 spacePosition)
        {
            return !spacePosition.Equals(InvalidSpacePosition);
        }

        private static Transform CameraTransform => MelveNexScene.MainCamera.transform;

        private static Vector3 CameraDirection => CameraTransform.forward;

        /// <summary>
        /// Called when all touches end or two fingers become one, so the next gesture has to latch
        /// the pressed interactable again.
        /// </summary>
        private void ResetGestureState()
        {
            targetSpaceContainedPressedInteractableWhenGestureBegan = false;
        }

        private void Update()
        {
            UpdateTouchInput();
            _targetSpace = Core.GlobalAppState.GlobalSelector.SelectedContent?.Space;
        
            // Turned off every frame it is found enabled, so that the manipulator and this touch
            // handling never move the same space at once.
            if (_targetSpace != null &&
                _targetSpace.WorldInteractableData.MixedRealityManipulatorEnabled)
            {
                _targetSpace.WorldInteractableData.MixedRealityManipulatorEnabled = false;
                Debug.LogWarning($"Disabled mixed reality manipulator for space {_targetSpace.Name} so that it would not interfere with `TouchToTransform`.");
            }
            
            // Because ResetGestureState runs earlier in this frame, a cleared latch can be set
            // again right away if an interactable is still pressed.
            targetSpaceContainedPressedInteractableWhenGestureBegan = 
                _targetSpace != null && (targetSpaceContainedPressedInteractableWhenGestureBegan ||
                _targetSpace.ContainsPressedInteractable);

            UpdateRaycasts();
            TransformSpace();
            _cameraPositionLastFrame = CameraTransform.position;
        }

        private void UpdateTouchInput()
        {
            _touchCountLastFrame = touchCount;
            _touchSpanLastFrame = _touchSpan;

            _touches = Input.touches;

            touchCount = _touches.Length;
            // Going from two fingers to one clears everything. Without this, the finger that stays
            // would be compared with old two-finger state, and the space would jump.
            if (touchCount == 0 || (touchCount == 1 && _touchCountLastFrame == 2))
            {
                _touch0Position = InvalidScreenPosition;
                _touch1Position = InvalidScreenPosition;
                _touchSpan = InvalidScreenPosition;
                ResetGestureState();
                return;
            }

            // Only the first two touches are read. Three or more fingers act as two.
            _touch0Position = _touches[0].position;

            if (touchCount == 1)
            {
                _touch1Position = InvalidScreenPosition;
                _touchSpan = InvalidScreenPosition;
                return;
            }

            _touch1Position = _touches[1].position;
            // The screen vector from the first finger to the second. Its length drives scaling and
            // its angle drives rotation.
            _touchSpan = _touch1Position - _touch0Position;
        }

        private void UpdateRaycasts()
        {
            _hit0PositionLastFrame = _hit0Position;
            _hitSpanLastFrame = _hitSpan;

            if (touchCount == 0 || _targetSpace == null)
            {
                _hit0Position = InvalidSpacePosition;
                _hit1Position = InvalidSpacePosition;
                _hitSpan = InvalidSpacePosition;
                return;
            }

            // The plane is rebuilt every frame, facing along the camera's view direction and
            // passing through the space's origin, so touch drags move the space parallel to the
            // screen.
            _plane.SetNormalAndPosition(
                MelveNexScene.MainCamera.transform.forward,
                _targetSpace.Transform.position);
            
            var ray0 = default(Ray);
            var doesRayTouchPlane0 = false;
            var enter0 = float.NegativeInfinity;
            if (IsValid(_touch0Position))
            {
                ray0 = MelveNexScene.MainCamera.ScreenPointToRay(_touch0Position);
                doesRayTouchPlane0 = _plane.Raycast(ray0, out enter0);
            }

            if (doesRayTouchPlane0)
            {
                _hit0Position = ray0.GetPoint(enter0);
            }
            else
            {
                _hit0Position = InvalidSpacePosition;
                // If the first touch misses the plane, there is no span either, which blocks this
                // frame's scaling.
                _hitSpan = InvalidSpacePosition;
            }

            if (touchCount == 1)
            {
                _hit1Position = InvalidSpacePosition;
                _hitSpan = InvalidSpacePosition;
                return;
            }

            var ray1 = default(Ray);
            var doesRayTouchPlane1 = false;
            var enter1 = float.NegativeInfinity;
            if (IsValid(_touch1Position))
            {
                ray1 = MelveNexScene.MainCamera.ScreenPointToRay(_touch1Position);
                doesRayTouchPlane1 = _plane.Raycast(ray1, out enter1);
            }

            _hit1Position = doesRayTouchPlane1 ? ray1.GetPoint(enter1) : InvalidSpacePosition;

            // A span exists only when both touches hit the plane.
            if (_hit0Position == InvalidSpacePosition || _hit1Position == InvalidSpacePosition)
            {
                _hitSpan = InvalidSpacePosition;
                return;
            }

            _hitSpan = _hit1Position - _hit0Position;
        }


        private void TransformSpace()
        {
            if (_targetSpace == null)
            {
                return;
            }

            if (Core.GlobalAppState.UserManipulatingObjects.UserIsHoveringTransformGizmo)
            {
                return;
            }

            if (Core.GlobalAppState.UserManipulatingObjects.UserIsManipulatingObject)
            {
                return;
            }

            // Nothing is transformed while the first touch has no hit. This covers both zero
            // touches and a ray that misses the plane.
            if (!IsValid(_hit0Position))
            {
                return;
            }
            
            // Both hits, this frame's and last frame's, are passed through ProjectPoint with the
            // current plane, so the hit delta below is taken against one plane even if the camera
            // turned.
            var hit0PositionOnPlane = RuntimeLevelDesignModule.ProjectPoint(_plane, _hit0Position);
            var hit0PositionLastFramePositionOnPlane = RuntimeLevelDesignModule.ProjectPoint(_plane, _hit0PositionLastFrame);
            var spacePosition = _targetSpace.Transform.position;

            if (applyMove && targetSpaceContainedPressedInteractableWhenGestureBegan)
            {
                if (IsValid(_hit0Position) && IsValid(_hit0PositionLastFrame))
                {
                    if ((_hit0Position - _hit0PositionLastFrame).magnitude > Tolerance)
                    {
                        var hitMovementDirection = hit0PositionOnPlane - hit0PositionLastFramePositionOnPlane;
                        
                        // When the camera moved since the last frame, its movement along the view
                        // direction is added to the hit delta.
                        var camMovementDir = IsValid(_cameraPositionLastFrame) ? 
                                CameraTransform.position - _cameraPositionLastFrame :
                                Vector3.zero;
                        
                        var alignment = RuntimeLevelDesignModule.DotProduct(CameraDirection, camMovementDir);

                        var camMovementMag = camMovementDir.magnitude > float.Epsilon ?
                            CameraDirection * alignment :
                            Vector3.zero;

                        // The translation is only applied when the first hit moved more than
                        // Tolerance since the last frame.
                        _targetSpace.Transform.position += hitMovementDirection + camMovementMag;
                    }
                }
            }

            if (applyScale)
            {
                // Scaling is skipped for spaces in Beyond scale mode and for gestures that did not
                // begin on a pressed interactable.
                if (_targetSpace.ProjectScaleMode != ProjectScaleMode.Beyond &&
                    targetSpaceContainedPressedInteractableWhenGestureBegan)
                {
                    if (IsValid(_hitSpan) && IsValid(_hitSpanLastFrame))
                    {
                        if ((_hitSpan - _hitSpanLastFrame).magnitude > Tolerance)
                        {
                            var spaceTransform = _targetSpace.Transform;
                            // The change in the world hit span decides whether to scale, but the
                            // factor comes from screen spans. A finger span growing from 200 to
                            // 220 pixels gives 1.1, applied around the space's origin.
                            var scaleFactor = _touchSpan.magnitude / _touchSpanLastFrame.magnitude;
                            spaceTransform.ScaleAround(in spacePosition, in scaleFactor);
                        }
                    }
                }
            }

            if (applyRotate)
            {
                // Rotation does not depend on the pressed-interactable latch; any two-finger twist
                // turns the space.
                if (IsValid(_touchSpan) && IsValid(_touchSpanLastFrame))
                {
                    if ((_touchSpan - _touchSpanLastFrame).magnitude > Tolerance)
                    {
                        // Turns the space about the world up axis through its origin by the
                        // negated screen angle. A 10-degree counterclockwise twist on screen gives
                        // SignedAngle 10, which becomes a -10 degree rotation.
                        _targetSpace.Transform.RotateAround(
                            spacePosition,
                            Vector3.up,
                            -Vector2.SignedAngle(_touchSpanLastFrame, _touchSpan));
                    }
                }
            }
        }
    }
}
