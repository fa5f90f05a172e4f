/*
 * Moves its GameObject with the pointer while a drag is active, and each frame picks mouse, touch
 * or XR handling from AppConfig.Platform. For mouse and touch, a press whose raycast hits this
 * object starts the drag and keeps the object at the camera distance measured at that moment.
 * Releasing ends the drag, runs the interactable's manipulation-ended actions and disables the
 * component. On LeiaXR, StartDragging begins the drag, and the static XRInstance names the single
 * instance that follows the primary pointer. OnXRGlobalActionEnded releases that instance and
 * clears it.
 */
using System;
using MelveNex.Core.Data;
using WelveNia.InputControls;
using Microsoft.MixedReality.Toolkit.Input;
using Plugins.elleLin.API;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Components
{
    public class SpawningDragger : MonoBehaviour
    {
        /// <summary>
        /// Starts Unset; only Dragging moves the object, so Unset and NotDragging both leave it
        /// where it is.
        /// </summary>
        private DraggingState _draggingState = DraggingState.Unset;
        private Camera _mainCamera;
        /// <summary>
        /// Used as the z value passed to ScreenToWorldPoint, so the dragged object stays this far
        /// out from the camera.
        /// </summary>
        private float _distanceToCamera;
        private enum DraggingState { Unset, Dragging, NotDragging }
        
        /// <summary>
        /// Shared by all instances and looked up lazily by StartDragging.
        /// </summary>
        private static InputActionHandler _xrGlobalInputActionHandler;
        
        /// <summary>
        /// On LeiaXR this is the only instance that HandleXRInput lets move; OnXRGlobalActionEnded
        /// sets it back to null.
        /// </summary>
        public static SpawningDragger XRInstance;
        


        // Start is called before the first frame update
        void Start()
        {
            // Every instance that runs Start on LeiaXR overwrites XRInstance, so the last one to
            // start is the one that follows the pointer.
            if (AppConfig.Platform == Platform.LeiaXR)
            {
                // First instance so we don't need to find "this" later.
                XRInstance = this;
            }
            _mainCamera = Camera.main;
            if (_mainCamera is null)
            {
                // Fails at start because every input handler projects through the main camera.
                throw new Exception("Main camera null");
            }

            // Initial distance only; the mouse and touch handlers measure it again when a press
            // hits the object.
            _distanceToCamera = Vector3.Distance(_mainCamera.transform.position, transform.position);
        }

        // Update is called once per frame
        void Update()
        {
            // Exactly one handler runs per frame; an unlisted platform throws on every Update.
            switch (AppConfig.Platform)
            {
                case Platform.PCWeb:
                    HandleMouseInput();
                    break;
                case Platform.Android:
                    HandleTouchInput();
                    break;
                case Platform.LeiaXR:
                    HandleXRInput();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Starts a drag with no raycast test; on LeiaXR it also finds the handler on the object
        /// named GlobalXRInput, but only the first time.
        /// </summary>
        public void StartDragging()
        {
            
            if (AppConfig.Platform == Platform.LeiaXR)
            {
                if (_xrGlobalInputActionHandler == null)
                {
                    _xrGlobalInputActionHandler = GameObject.Find("GlobalXRInput").GetComponent<InputActionHandler>();
                }
                Debug.Log("SpawningDragger started dragging object in XR.");
            }
            _draggingState = DraggingState.Dragging;
        }

        private void HandleTouchInput()
        {
            
            // Only the first touch is read; any extra fingers are ignored.
            if (Input.touchCount <= 0)
            {
                return;
            }
            
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                if (Physics.Raycast(_mainCamera.ScreenPointToRay(touch.position), out var hit))
                {
                    // Start dragging only if we touch our object.
                    if (hit.collider.gameObject == gameObject)
                    {
                        _draggingState = DraggingState.Dragging;
                        // Measuring again on the press keeps the object at its current depth, so
                        // it does not jump toward or away from the camera.
                        _distanceToCamera = Vector3.Distance(_mainCamera.transform.position, transform.position);
                    }
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // Any ended first touch ends the drag and disables the component, whether or not
                // that touch started on this object.
                _draggingState = DraggingState.NotDragging;
                GetComponent<MelveNexWorldInteractable>()?.DoManipulationEndedActions();

                enabled = false;
            }

            // This is also reached on the Began frame, so the object snaps under the finger
            // straight away.
            if (_draggingState != DraggingState.Dragging)
            {
                return;
            }

            var position = touch.position;
            // For example, a touch at (300, 500) with a distance of 4 maps to the world point 4
            // units out under that pixel.
            var newPosition = new Vector3(position.x, position.y, _distanceToCamera);
            transform.position = _mainCamera.ScreenToWorldPoint(newPosition);
        }

        private void HandleMouseInput()
        {
            
            if (Input.GetMouseButtonDown(0))
            {
                if (Physics.Raycast(_mainCamera.ScreenPointToRay(Input.mousePosition), out var hit))
                {
                    // Start dragging only if we touch our object.
                    if (hit.collider.gameObject == gameObject)
                    {
                        _draggingState = DraggingState.Dragging;
                        _distanceToCamera = Vector3.Distance(_mainCamera.transform.position, transform.position);
                    }
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                _draggingState = DraggingState.NotDragging;
                GetComponent<MelveNexWorldInteractable>()?.DoManipulationEndedActions();

                // While disabled, Update does not run, so later presses are ignored until
                // something enables the component again.
                enabled = false;
            }

            if (_draggingState == DraggingState.Dragging)
            {
                var mousePosition = Input.mousePosition;
                var newPosition = new Vector3(mousePosition.x, mousePosition.y, _distanceToCamera);
                transform.position = _mainCamera.ScreenToWorldPoint(newPosition);
            }
        }
        
        
        private void HandleXRInput()
        {
            // Instances other than XRInstance ignore XR input, and so does every instance once
            // XRInstance is null.
            if (this != XRInstance)
            {
                return;
            }
            
            // If we are not dragging, we should not move the item.
            if (_draggingState == DraggingState.Dragging)
            {
                // Copies both position and rotation from the pointer, whereas the mouse and touch
                // paths only change position.
                transform.position = TrackingAPI.PrimaryPointerTransform.position;
                transform.rotation = TrackingAPI.PrimaryPointerTransform.rotation;
            }
        }
        
        
        /// <summary>
        /// Empty, so starting the global XR action does nothing here.
        /// </summary>
        public static void OnXRGlobalActionStarted()
        {
        }

        /// <summary>
        /// The spawn flag is cleared before the null check, so it resets even when no instance is
        /// dragging.
        /// </summary>
        public static void OnXRGlobalActionEnded()
        {
            // After we release the trigger, we don't want to spawn or drag anything in the world anymore.
            DraggableObjectControl.XRTriggerNewObject = false;
            
            if (XRInstance is null)
            {
                return;
            }
            
            // After we release the trigger, we should not act as SpawningDragger anymore.
            XRInstance.GetComponent<MelveNexWorldInteractable>()?.DoManipulationEndedActions();
            XRInstance._draggingState = DraggingState.NotDragging;
            XRInstance.enabled = false;
            // Only Start sets XRInstance again, so no instance follows the pointer after this
            // runs.
            XRInstance = null;
        }
    }
}
