/*
 * Lets one- and two-finger touch gestures move, scale and rotate the space of the last selected
 * content. Each Update reads touches, refreshes the target space, raycasts touch points onto a
 * camera-facing plane through the space's position, then applies changes measured against last
 * frame's values. Every screen and world position uses negative infinity as an invalid marker, and
 * any step whose inputs are invalid this frame or last is skipped. Several last-frame fields are
 * static, so they are shared by all instances. Transformation happens only once the space has
 * reported a pressed interactable during the current gesture, and is suspended while a transform
 * gizmo is active.
 */
using MelveNex.API.App;
using MelveNex.API.App.Routines;
using MelveNex.Core;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using RLD;
using UnityEngine;

namespace MelveNex.UI.ControllerBehaviours
{
	public class TouchToTransform : MonoBehaviour
	{
		public bool applyMove   = true;
		public bool applyScale  = true;
		public bool applyRotate = true;

		/// <summary>
		/// Sentinels compared exactly by IsValid through Equals.
		/// </summary>
		private static readonly Vector2 InvalidScreenPosition = Vector2.negativeInfinity;
		private static readonly Vector3 InvalidSpacePosition  = Vector3.negativeInfinity;


		[SerializeField]
		private int touchCount;
		private int _touchCountLastFrame;

		private static Vector3 _cameraPositionLastFrame = InvalidSpacePosition;

		private Vector2 _touch0Position    = InvalidScreenPosition;
		private Vector2 _touch1Position    = InvalidScreenPosition;
		private Vector2 _touchSpan         = InvalidScreenPosition;
		private static Vector2 _touchSpanLastFrame = InvalidScreenPosition;

		private Vector3 _hit0Position             = InvalidSpacePosition;
		private Vector3 _hit1Position             = InvalidSpacePosition;
		private Vector3 _hitSpan                 = InvalidSpacePosition;
		private static Vector3 _hit0PositionLastFrame = InvalidSpacePosition;
		private static Vector3 _hitSpanLastFrame     = InvalidSpacePosition;

		private static Touch[]           _touches;
		/// <summary>
		/// Minimum change before a gesture step is applied: world units for hit positions and hit
		/// spans, screen pixels for touch spans.
		/// </summary>
		private const float         Tolerance = 0.001f;
		private static MelveNexSpace _targetSpace;
		private static Plane        _plane;

		private static TouchToTransform _instance;

		public static TouchToTransform Instance
		{
			get
			{
				if ( _instance == null ) _instance = SingletonComponents.FindInstance<TouchToTransform>();

				return _instance;
			}
		}

		/// <summary>
		/// Latched: once the target space reports a pressed interactable it stays true until the
		/// touches end or the space becomes null, so sliding off the interactable mid-gesture keeps
		/// transforming.
		/// </summary>
		[SerializeField]
		private bool targetSpaceContainedPressedInteractableWhenGestureBegan;
		private bool _skipTransformation;

		private static bool IsValid( Vector2 screenPosition )
		{
			return !screenPosition.Equals( InvalidScreenPosition );
		}

		private static bool IsValid( Vector3 spacePosition )
		{
			return !spacePosition.Equals( InvalidSpacePosition );
		}

		private static Transform CameraTransform => MelveNexScene.MainCamera.transform;
		private static Vector3   CameraDirection => CameraTransform.forward;

		/// <summary>
		/// resets all the bools that are used to make sure gestures such as
		/// 1) short vs long (pan vs mere tap), and
		/// 2) 1-finger vs 2-finger tap, or transition between,
		/// are properly handled
		/// </summary>
		private void ResetGestureState()
		{
			targetSpaceContainedPressedInteractableWhenGestureBegan = false;
		}

		private void Update()
		{
			UpdateTouchInput();
			_targetSpace = GlobalSelector.LastSelectedMelveNexContent?.Space;

			targetSpaceContainedPressedInteractableWhenGestureBegan = _targetSpace != null && ( targetSpaceContainedPressedInteractableWhenGestureBegan || _targetSpace.ContainsPressedInteractable );

			UpdateRaycasts();
			TransformSpace();

			// Stored after TransformSpace so the next frame's move can compensate for camera
			// motion.
			_cameraPositionLastFrame = CameraTransform.position;
		}

		private void UpdateTouchInput()
		{
			_touchCountLastFrame = touchCount;
			_touchSpanLastFrame  = _touchSpan;

			_touches   = Input.touches;
			touchCount = _touches.Length;

			// Dropping from two fingers to one is handled like lifting all fingers, so no move is
			// computed between the old and new touch layouts; the remaining finger starts fresh
			// next frame.
			if ( touchCount == 0 || ( touchCount == 1 && _touchCountLastFrame == 2 ) )
			{
				_touch0Position = InvalidScreenPosition;
				_touch1Position = InvalidScreenPosition;
				_touchSpan      = InvalidScreenPosition;

				ResetGestureState();
				return;
			}

			_touch0Position = _touches[ 0 ].position;

			if ( touchCount == 1 )
			{
				_touch1Position = InvalidScreenPosition;
				_touchSpan      = InvalidScreenPosition;

				return;
			}

			_touch1Position = _touches[ 1 ].position;
			_touchSpan      = _touch1Position - _touch0Position;
		}

		private void UpdateRaycasts()
		{
			_hit0PositionLastFrame = _hit0Position;
			_hitSpanLastFrame     = _hitSpan;

			if ( touchCount == 0 || _targetSpace == null )
			{
				_hit0Position = InvalidSpacePosition;
				_hit1Position = InvalidSpacePosition;
				_hitSpan     = InvalidSpacePosition;
				return;
			}

			// The plane is perpendicular to the camera's forward and passes through the space's
			// origin, so drags map to motion parallel to the screen at the space's depth.
			_plane.SetNormalAndPosition( MelveNexScene.MainCamera.transform.forward, _targetSpace.Transform.position );

			var touch0Ray = new Ray();
			var hit0      = false;
			var hit0Dist  = float.NegativeInfinity;
			if ( IsValid( _touch0Position ) )
			{
				touch0Ray = MelveNexScene.MainCamera.ScreenPointToRay( _touch0Position );
				hit0      = _plane.Raycast( touch0Ray, out hit0Dist );
			}

			if ( hit0 )
			{
				_hit0Position = touch0Ray.GetPoint( hit0Dist );
			}
			else
			{
				_hit0Position = InvalidSpacePosition;
				_hitSpan     = InvalidSpacePosition;
			}

			if ( touchCount == 1 )
			{
				_hit1Position = InvalidSpacePosition;
				_hitSpan     = InvalidSpacePosition;
				return;
			}

			var touch1Ray = new Ray();
			var hit1      = false;
			var hit1Dist  = float.NegativeInfinity;
			if ( IsValid( _touch1Position ) )
			{
				touch1Ray = MelveNexScene.MainCamera.ScreenPointToRay( _touch1Position );
				hit1      = _plane.Raycast( touch1Ray, out hit1Dist );
			}

			_hit1Position = hit1 ? touch1Ray.GetPoint( hit1Dist ) : InvalidSpacePosition;

			// A span needs both hits; if either ray misses the plane, scaling is skipped this
			// frame and the next.
			if ( IsValid( _hit0Position ) && IsValid( _hit1Position ) )
				_hitSpan = _hit1Position - _hit0Position;
			else
				_hitSpan = InvalidSpacePosition;
		}


		private void TransformSpace()
		{
			if ( _targetSpace == null ) return;

			if ( TransformGizmoAPI.GizmoIsActive ) return;

			var cameraTransform = MelveNexScene.MainCamera.transform;

			// Last frame's hit lay on last frame's plane; projecting both points onto the current
			// plane keeps the delta in-plane after the camera turns.
			var hit0PositionProjected          = PlaneEx.ProjectPoint( _plane, _hit0Position );
			var hit0PositionLastFrameProjected = PlaneEx.ProjectPoint( _plane, _hit0PositionLastFrame );

			// Captured before the move, so scaling and rotation pivot on the position the space
			// had at the start of this frame.
			var originalTargetSpacePosition = _targetSpace.Transform.position;

			if ( applyMove && targetSpaceContainedPressedInteractableWhenGestureBegan && IsValid( _hit0Position ) && IsValid( _hit0PositionLastFrame ) )
				if ( ( _hit0Position - _hit0PositionLastFrame ).magnitude > Tolerance )
				{
					var deltaMove = hit0PositionProjected - hit0PositionLastFrameProjected;
					var cameraTranslationDelta = IsValid( _cameraPositionLastFrame ) ? cameraTransform.position - _cameraPositionLastFrame : Vector3.zero;
					// Only the part of the camera's translation along its view direction is added,
					// keeping the space at constant depth when the camera moves forward or back;
					// sideways camera motion is not compensated.
					var cameraTranslationCompensationMove = cameraTranslationDelta.magnitude > float.Epsilon ? CameraDirection * Vector3Ex.Dot( CameraDirection, cameraTranslationDelta ) : Vector3.zero;
					_targetSpace.Transform.position += deltaMove + cameraTranslationCompensationMove;
				}

			if ( applyScale && targetSpaceContainedPressedInteractableWhenGestureBegan && IsValid( _hitSpan ) && IsValid( _hitSpanLastFrame ) )
				if ( ( _hitSpan - _hitSpanLastFrame ).magnitude > Tolerance )
				{
					var targetTransform = _targetSpace.Transform;
					// Ratio of screen spans: fingers 200 px apart last frame and 220 px now give
					// 1.1; the gate above uses world spans while the factor uses screen spans.
					var multiplicationFactor          = _touchSpan.magnitude / _touchSpanLastFrame.magnitude;
					GameObjectsUtilities.ScaleAround( targetTransform, ref originalTargetSpacePosition, ref multiplicationFactor );
				}

			if ( applyRotate && targetSpaceContainedPressedInteractableWhenGestureBegan && IsValid( _touchSpan ) && IsValid( _touchSpanLastFrame ) )
				if ( ( _touchSpan - _touchSpanLastFrame ).magnitude > Tolerance )
					_targetSpace.Transform.RotateAround( originalTargetSpacePosition, Vector3.up, -Vector2.SignedAngle( _touchSpanLastFrame, _touchSpan ) );
		}
	}
}
