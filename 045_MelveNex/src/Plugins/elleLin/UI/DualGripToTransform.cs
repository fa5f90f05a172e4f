/*
 * Moves, rotates and scales the first loaded project space from two motion controllers' grip
 * state, once per frame. Grip input events set one flag per hand through SetControllerIsGripping
 * and SetControllerIsNotGripping, and Update combines those flags into a grip handedness. Update
 * then caches the controller positions, their midpoint, the left-to-right vector and the distance,
 * and compares them with the previous frame's values. A transform is applied only when the
 * handedness matches the previous frame, so a change of grip first records baselines. Each
 * blocking condition resets the previous handedness to None, so the next grip starts fresh.
 */
using UnityEngine;

using System;
using System.Linq;
using static Plugins.elleLin.Core.Tracking;
using Plugins.elleLin.API;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Routines;

using Microsoft.MixedReality.Toolkit.DataProviders.Controllers;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;


namespace Plugins.elleLin.UI {

	public class DualGripToTransform : MonoBehaviour {

		/// <summary>
		/// Refreshed from TrackingAPI each Update; below two, all manipulation stops and the grip
		/// flags are cleared.
		/// </summary>
		[SerializeField] int controllerCount;

		/// <summary>
		/// Reads handedness from the input source's first pointer. Both sets both flags; Any, None
		/// and Other change nothing; any other value throws. The flags are only read in Update, so
		/// a new grip takes effect on the next frame.
		/// </summary>
		public void SetControllerIsGripping(BaseInputEventData inputEventData) {
			switch (inputEventData.InputSource.Pointers[0].Controller.ControllerHandedness) {
				case Handedness.Left:
					leftControllerIsGripping = true;
					break;
				case Handedness.Right:
					rightControllerIsGripping = true;
					break;
				case Handedness.Both:
					leftControllerIsGripping = true;
					rightControllerIsGripping = true;
					break;
				case Handedness.Any:
				case Handedness.None:
				case Handedness.Other:
					break;
					default:
						throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Mirror of SetControllerIsGripping that clears the flags instead of setting them.
		/// </summary>
		public void SetControllerIsNotGripping(BaseInputEventData inputEventData) {
			switch (inputEventData.InputSource.Pointers[0].Controller.ControllerHandedness) {
				case Handedness.Left:
					leftControllerIsGripping = false;
					break;
				case Handedness.Right:
					rightControllerIsGripping = false;
					break;
				case Handedness.Both:
					leftControllerIsGripping = false;
					rightControllerIsGripping = false;
					break;
				case Handedness.Any:
				case Handedness.None:
				case Handedness.Other:
					break;
					default:
						throw new ArgumentOutOfRangeException();
			}
		}

		[SerializeField] bool insideProjectBounds;
		/// <summary>
		/// Chosen only on the frame a two-hand grip begins, then carried forward through
		/// _pivotGameObjectLastFrame.
		/// </summary>
		[SerializeField] GameObject pivotGameObject;
		GameObject _pivotGameObjectLastFrame;

		/// <summary>
		/// Reset at the start of each Update, so only the condition blocking the current frame
		/// stays set.
		/// </summary>
		[SerializeField] bool blockedByNoSpacesLoaded;
		[SerializeField] bool blockedByLoadingSpace;
		[SerializeField] bool blockedByManipulatingObject;
		[SerializeField] bool blockedByWrongControllerType;

		[SerializeField] bool leftControllerIsGripping;
		[SerializeField] bool rightControllerIsGripping;
		Handedness _gripHandedness;
		Handedness _gripHandednessLastFrame;

		GameObject _controllersCenterProxyGameObject;

		#region Gesture parameters

		[SerializeField] Vector3 leftControllerPosition = Vector3.zero;
		[SerializeField] Vector3 rightControllerPosition = Vector3.zero;
		Vector3 _leftControllerPositionLastFrame = Vector3.zero;
		Vector3 _rightControllerPositionLastFrame = Vector3.zero;

		Vector3 _controllersCenterPosition = Vector3.zero;
		Vector3 _controllersCenterPositionLastFrame = Vector3.zero;

		Vector3 _leftToRightVector = Vector3.zero;
		Vector3 _leftToRightVectorLastFrame = Vector3.zero;

		float _distanceBetweenControllers;
		float _distanceBetweenControllersLastFrame;

		Vector3 _pivotPosition = Vector3.zero;

		#endregion //Gesture parameters

		bool _loggedMultipleSpacesWarning;

		void Awake() {
			// Created once; Update rewrites its position to the controller midpoint so it can
			// serve as a scaling and rotation pivot.
			_controllersCenterProxyGameObject = new GameObject("Controllers center proxy");
		}

		// Start is called before the first frame update
		void Start() {
			// Disabling the component stops Update from running on any platform other than Mr.
			if (AppConfig.Platform != Platform.Mr) {
				enabled = false;
			}
		}

		// Update is called once per frame
		void Update() {
			blockedByNoSpacesLoaded = false;
			blockedByWrongControllerType = false;
			blockedByLoadingSpace = false;
			blockedByManipulatingObject = false;
			
			controllerCount = TrackingAPI.ControllerCount;
			
			// With no spaces there is nothing to move. With more than one, the warning is logged
			// once, and later frames match no case and continue with index 0.
			int projectCount = MelveNexHierarchy.UserSpace.DownTreeSpaces.Count;
			switch (projectCount) {
				case 0:
					blockedByNoSpacesLoaded = true;
					_gripHandednessLastFrame = Handedness.None;
					return;
				case > 1 when _loggedMultipleSpacesWarning == false:
					Debug.LogWarning("DualGripToTransform will use only the first loaded project space as pivot.");
					_loggedMultipleSpacesWarning = true;
					break;
			}

			MelveNexSpace melveNexSpace = MelveNexHierarchy.UserSpace.DownTreeSpaces[0];

			if (TrackingAPI.ControllerType != ControllerType.MotionController) {
				blockedByWrongControllerType = true;
				_gripHandednessLastFrame = Handedness.None;
				return;
			}

			if (GlobalAppState.OtherVolatileState.ASpaceIsLoading) {
				blockedByLoadingSpace = true;
				_gripHandednessLastFrame = Handedness.None;
				return;
			}

			if (GlobalAppState.UserManipulatingObjects.UserIsManipulatingObject) {
				blockedByManipulatingObject = true;
				_gripHandednessLastFrame = Handedness.None;
				return;
			}

			// Clearing the flags here means a grip held while a controller drops out must be
			// pressed again after it returns.
			if (controllerCount < 2) {
				leftControllerIsGripping = false;
				rightControllerIsGripping = false;
				_gripHandedness = Handedness.None;
				_gripHandednessLastFrame = Handedness.None;
				return;
			}

			if (leftControllerIsGripping && rightControllerIsGripping) {
				_gripHandedness = Handedness.Both;
			}else if (leftControllerIsGripping) {
				_gripHandedness = Handedness.Left;
			}else if (rightControllerIsGripping) {
				_gripHandedness = Handedness.Right;
			}else {
				_gripHandedness = Handedness.None;
			}

			//Cache positions of the controllers
			leftControllerPosition = TrackingAPI.LeftControllerTransform.position;
			rightControllerPosition = TrackingAPI.RightControllerTransform.position;

			// Its length gives the distance used for scaling, and its change in direction between
			// frames gives the rotation.
			_leftToRightVector = rightControllerPosition - leftControllerPosition;

			_distanceBetweenControllers = _leftToRightVector.magnitude;

			_controllersCenterPosition = (rightControllerPosition + leftControllerPosition) / 2f;
			_controllersCenterProxyGameObject.transform.position = _controllersCenterPosition;

			insideProjectBounds = PositionIsInsideOfAProjectBounds(_controllersCenterPosition);
			// On entering a two-hand grip, the midpoint proxy becomes the pivot if the space uses
			// PivotScaling or the midpoint is inside any project bounds. Otherwise the space's own
			// PivotGameObject is used.
			if (_gripHandedness == Handedness.Both && !(_gripHandednessLastFrame == Handedness.Both)) {
				pivotGameObject = melveNexSpace.ProjectScaleMode == ProjectScaleMode.PivotScaling || insideProjectBounds ? _controllersCenterProxyGameObject : melveNexSpace.PivotGameObject;
			} else {
				pivotGameObject = _pivotGameObjectLastFrame;
			}

			//Move, rotate and scale
			if (_gripHandedness == _gripHandednessLastFrame) {
				switch (_gripHandedness) {
					case Handedness.None:
						//Nothing gripping, do nothing
						break;
					case Handedness.Other:
						break;
					case Handedness.Any:
						break;
					case Handedness.Left:
						//Only left controller gripping
						melveNexSpace.Transform.position += leftControllerPosition - _leftControllerPositionLastFrame;
						break;
					case Handedness.Right:
						//Only right controller gripping
						melveNexSpace.Transform.position += rightControllerPosition - _rightControllerPositionLastFrame;
						break;
					case Handedness.Both:
						// The midpoint delta translates the space first, then the pivot position
						// is read. Scale uses the distance ratio, so hands going from 0.5 m to 0.6
						// m apart give a factor of 1.2. Scaling is skipped in Normal mode.
						melveNexSpace.Transform.position += _controllersCenterPosition - _controllersCenterPositionLastFrame;
						_pivotPosition = pivotGameObject.transform.position;
						if (melveNexSpace.ProjectScaleMode != ProjectScaleMode.Normal) {
							melveNexSpace.Transform.ScaleAround(in _pivotPosition, _distanceBetweenControllers / _distanceBetweenControllersLastFrame);
						}
						// Rotation is always about the world up axis through the pivot. The angle
						// is measured between last frame's and this frame's left-to-right vectors
						// and signed by Vector3.up.
						melveNexSpace.Transform.RotateAround(_pivotPosition, Vector3.up, Vector3.SignedAngle(_leftToRightVectorLastFrame, _leftToRightVector, Vector3.up));
						break;
					default:
							throw new ArgumentOutOfRangeException();
				}
			}
			// Baselines are stored on every unblocked frame, so the next frame's deltas measure
			// one frame of motion.
			_gripHandednessLastFrame = _gripHandedness;

			_leftControllerPositionLastFrame = leftControllerPosition;
			_rightControllerPositionLastFrame = rightControllerPosition;

			_leftToRightVectorLastFrame = _leftToRightVector;

			_distanceBetweenControllersLastFrame = _distanceBetweenControllers;

			_controllersCenterPositionLastFrame = _controllersCenterPosition;
			
			_pivotGameObjectLastFrame = pivotGameObject;
		}

		public static bool PositionIsInsideOfAProjectBounds(Vector3 positionInWorldSpace) {
			// Checks every loaded space, not only the first one that gets moved; returns false
			// when no spaces are loaded.
			return MelveNexHierarchy.UserSpace.DownTreeSpaces.Any(space => space.PointIsInside(positionInWorldSpace));
		}
	}
}
