/*
 * Lets Mixed Reality Toolkit pointers drive a UI Toolkit document rendered onto a world-space
 * texture. Each frame, Update chooses one pointer that targets this panel's interactable collider.
 * It turns that pointer's raycast texture coordinate into panel pixel coordinates and picks the UI
 * element there. It then sends synthetic pointer-move events, with exceptions for ListView
 * scrolling and freshly opened dropdowns. OnPress and OnRelease, which this class does not call
 * itself, send pointer-down and pointer-up events at the position from the latest Update. Update
 * also drives the shared keyboard helper, plays haptics when the hovered element changes and
 * re-parents the shared tooltips panel to this panel.
 */
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.Data;
using MelveNex.UI.MixedReality.KeyboardInput;
using Plugins.elleLin.UI.MixedReality.Controllers;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

namespace MelveNex.UI.MixedReality.Panel
{
    using Component = UnityEngine.Component;

    public class WorldUIToolkit : MonoBehaviour
    {
        [FormerlySerializedAs("mixedRealityGUIPanelHelper")]
        public MixedRealityGUIPanel mixedRealityGUIPanel;



        /// <summary>
        /// Panel-space pixel position of the pointer this frame, or InvalidPixelUV when the pointer
        /// is not on this panel.
        /// </summary>
        public Vector2  pixelUV;
        public string   pointerName;
        public bool     pointingAtThisPanel;
        public bool     primaryPointerPointingAtThisPanel;
        public bool     pressed;

        [SerializeField]
        private string pointedElementName;

        /// <summary>
        /// Documents must have a world entity pickable (i.e. has a `Collider` to interact with.
        /// </summary>
        public Microsoft.MixedReality.Toolkit.UI.Interactable interactable;

        private IMixedRealityPointer  _pointer;
        private IMixedRealityPointer  _primaryPointer;
        private IMixedRealityPointer _lastMousePrimaryPointer;
        private IMixedRealityPointer _lastNonMousePrimaryPointer;

        private VisualElement _pointedElement;
        private VisualElement _pointedElementLastFrame;

        private System.Type _pointedElementType;

        private WelveNixVisualElementInput _pointedInputControl;
        private WelveNixVisualElementInput _pointedInputControlLastFrame;


        private Vector2 _pixelUVLastFrame;
        private static readonly Vector2 InvalidPixelUV = Vector2.negativeInfinity;
        /// <summary>
        /// Pixel position at the last OnPress; used for the release delta and for the ListView drag
        /// threshold.
        /// </summary>
        private Vector2 _pixelUVOnPress;

        /// <summary>
        /// Vertical distance in panel pixels a pressed pointer must move from its press point
        /// before move events reach an element inside a ListView.
        /// </summary>
        public float scrollVerticalDragThreshold = 80f;

        public float keyboardOpenDelaySeconds = 1f;

        public int moveEventFramesToSkipAfterPointerDownOnDropdown = 5;

        /// <summary>
        /// Starts above any plausible skip count, so no move events are skipped until a dropdown
        /// has been pressed.
        /// </summary>
        private int _moveEventFramesSkippedSincePointerDownOnDropdown = 1000;

        private bool _usingOculusSystemKeyboard;

        private VisualElement _pressedElement;

        private UIDocument UIDocument {
            get => mixedRealityGUIPanel.uiDocument;
        }

        #region THUMBSTICK_SCROLLING
        private const float ThumbstickScrollSpeed     = 0.05f;
        private const float ThumbstickScrollThreshold = 0.0005f;

        private bool _isScrolling;
        #endregion

        /// <summary>
        /// Builds the Touch that pooled UI Toolkit pointer events are created from, with the delta
        /// taken against the supplied previous position.
        /// </summary>
        private static Touch Touch(TouchPhase phase, Vector2 pixelUV, Vector2 pixelUVLastFrame)
        {
            return new Touch
            {
                type          = TouchType.Indirect,
                phase         = phase,
                tapCount      = 1,
                rawPosition   = pixelUV,
                position      = pixelUV,
                deltaPosition = (pixelUVLastFrame == InvalidPixelUV) ? Vector2.zero : (pixelUV - pixelUVLastFrame),
            };
        }

        public void OnPress()
        {
            if (_pointer == null) { return; }
            if(!pointingAtThisPanel) { return; }
            if(_pointedElement == null) { return; }


            // The using declaration disposes the pooled event, returning it to the pool when
            // OnPress exits.
            using var pointerDownEvent = PointerDownEvent.GetPooled(Touch(TouchPhase.Began, pixelUV, _pixelUVLastFrame), 0);
            _pointedElement.SendEvent(pointerDownEvent);
            _pixelUVOnPress = pixelUV;

            pressed = true;
            _pressedElement = _pointedElement;

            // Pressing a DropdownField restarts the skip counter, so SendMoveEvent drops move
            // events for the next moveEventFramesToSkipAfterPointerDownOnDropdown frames.
            if(_pointedElement.GetType().Name.Equals(nameof(DropdownField)))
            {
                _moveEventFramesSkippedSincePointerDownOnDropdown = 0;
            }
        }

        public void OnRelease()
        {
            if (_pointer == null) { return; }
            if(!pointingAtThisPanel) { return; }
            if(_pointedElement == null) { return; }


            // The previous position passed in is the press position, so the event's delta covers
            // the whole press-to-release movement.
            using var pointerUpEvent = PointerUpEvent.GetPooled(Touch(TouchPhase.Ended, pixelUV, _pixelUVOnPress), 0);
            _pointedElement.SendEvent(pointerUpEvent);

            // pressed is only cleared when the release lands on the same element that was pressed.
            if(_pointedElement != _pressedElement) { return; }

            pressed = false;
        }

        /// <summary>
        /// Returns null when the toolkit's input system is unavailable, and otherwise the pointers
        /// whose current target is this interactable. Only the first pointer of each detected
        /// controller is examined.
        /// </summary>
        private List<IMixedRealityPointer> PointersPointingAtThisPanel()
        {
            var mrtkSdkInputSystem = CoreServices.InputSystem;

            if (mrtkSdkInputSystem == null) { return null; }

            var result = new List<IMixedRealityPointer>();

            foreach (var detectedController in mrtkSdkInputSystem.DetectedControllers)
            {
                var pointerCurrent = detectedController.InputSource.Pointers[0];

                if (pointerCurrent.Result?.CurrentPointerTarget == null) { continue; }

                if (pointerCurrent.Result.CurrentPointerTarget != interactable.gameObject) { continue; }

                result.Add(pointerCurrent);
            }

            return result;
        }

        private void Awake()
        {
            if(mixedRealityGUIPanel == null)
            {
                // Falls back to searching ancestors for the panel component when the inspector
                // reference is empty.
                mixedRealityGUIPanel = GameObjectsUtilities.GetFirstComponentInAncestors<MixedRealityGUIPanel>(transform, 12);
            }

            _usingOculusSystemKeyboard = AppConfig.AppOperatingSystem == AppOperatingSystem.Android &&
                                         !AppConfig.UnityEditor;
        }

        /// <summary>
        /// Clears the per-frame pointing state and moves the current picked element into
        /// _pointedElementLastFrame; the haptics check in Update relies on this shift.
        /// </summary>
        private void ResetUpdatedValues()
        {
            pointingAtThisPanel = false;
            primaryPointerPointingAtThisPanel = false;
            pointerName = "";
            _pointedElementLastFrame = _pointedElement;
            _pointedElement = null;
            pointedElementName = "";
        }

        private void OnDisable()
        {
            ResetUpdatedValues();
        }

        private void SendThumbstickScrollingEvents()
        {
        }

        private void Update()
        {
            if(UIDocument.rootVisualElement == null)
            {
                Debug.LogError($"`{nameof(WorldUIToolkit)}` on game object {gameObject.name} has null `UIDocument." +
                               $"{nameof(UIDocument.rootVisualElement)}`. Disabling.");

                enabled = false;

                return;
            }

            // The keyboard helper is only updated once a keyboard has been opened, because
            // UpdateKeyboard reads Keyboard.active without a null check.
            if(MixedRealityKeyboardHelpers.Keyboard != null)
            {
                MixedRealityKeyboardHelpers.UpdateKeyboard();
            }


            ResetUpdatedValues();

            var pointersPointingAtThisPanel = PointersPointingAtThisPanel();

            if(pointersPointingAtThisPanel == null) { return; }

            // A single pointer on the panel is used directly. With none or several, the focus
            // provider's primary pointer is used instead.
            if(pointersPointingAtThisPanel.Count == 1)
            {
                _pointer = pointersPointingAtThisPanel[0];
            }
            else
            {
                _primaryPointer = CoreServices.InputSystem?.FocusProvider.PrimaryPointer;

                if(AppConfig.UnityEditor)
                {
                    // In the editor, if the current pointer is the mouse and a non-mouse pointer
                    // seen earlier is still active, that non-mouse pointer is used, so the mouse
                    // does not take over from a controller.
                    if(_lastMousePrimaryPointer != null && _pointer != null && _pointer.Equals(_lastMousePrimaryPointer) &&
                       _lastNonMousePrimaryPointer is { IsActive: true })
                    {
                        _pointer = _lastNonMousePrimaryPointer;
                    }
                    else
                    {
                        _pointer = _primaryPointer;
                    }
                }
                else
                {
                    _pointer = _primaryPointer;
                }
            }

            if(_pointer?.PointerName == null) { return; }

            pointerName = _pointer.PointerName;

            // Pointers are sorted into mouse and non-mouse by whether their name contains "Mouse";
            // the editor branch above reads both.
            if(pointerName.Contains("Mouse"))
            {
                _lastMousePrimaryPointer = _pointer;
            }
            else
            {
                _lastNonMousePrimaryPointer = _pointer;
            }

            if(_pointer.Result == null) { return; }

            var pointer = _pointer;

            var interactableGameObject = interactable.gameObject;

            pointingAtThisPanel =
                pointer?.Result?.CurrentPointerTarget == interactableGameObject;

            primaryPointerPointingAtThisPanel =
                _primaryPointer?.Result?.CurrentPointerTarget == interactableGameObject;

            // The previous position is saved before pixelUV is overwritten; SendMoveEvent and the
            // leave event below need both values.
            _pixelUVLastFrame = pixelUV;

            if(!pointingAtThisPanel)
            {
                pixelUV = InvalidPixelUV;

                // One move event carrying the invalid position is sent to the root on the first
                // frame the pointer is off the panel, so elements can react to the pointer
                // leaving. Later off-panel frames send nothing.
                if(!_pixelUVLastFrame.Equals(InvalidPixelUV))
                {
                    var pointerMoveEvent = PointerMoveEvent.GetPooled(Touch(TouchPhase.Moved, pixelUV, _pixelUVLastFrame));

                    UIDocument.rootVisualElement.SendEvent(pointerMoveEvent);
                }

                return;
            }

            pixelUV = pointer.Result.Details.LastRaycastHit.textureCoord;
            // The raycast texture coordinate has its origin at the bottom, while panel coordinates
            // start at the top, so y is flipped.
            pixelUV.y = 1f - pixelUV.y;

            // Coordinates are scaled into panel pixels. For example, a 1024 by 512 texture at
            // scale 2 maps the flipped coordinate (0.25, 0.25) to (128, 64).
            pixelUV.x *= UIDocument.panelSettings.targetTexture.width / UIDocument.panelSettings.scale;
            pixelUV.y *= UIDocument.panelSettings.targetTexture.height / UIDocument.panelSettings.scale;

            _pointedElement = UIDocument.rootVisualElement.panel.Pick(pixelUV);

            // Haptics
            if(_pointedElement != _pointedElementLastFrame)
            {
                if(pointer != null)
                {
                    if(pointer.Controller != null)
                    {
                        MixedRealityControllerHaptics.Vibrate(
                            pointer.Controller.ControllerHandedness);
                    }
                }
            }

            if(_pointedElement == null) { return; }

            pointedElementName = _pointedElement.name;

            #region MAINTAIN_TOOLTIPS_PANEL_PARENT

            // Only reached when an element is picked, so the tooltips panel follows whichever
            // panel is currently under the pointer.
            UpdateTooltipsPanelParent();

            #endregion

            #region SEND_THUMBSTICK_EVENTS

            SendThumbstickScrollingEvents();

            #endregion

            #region SEND_MOVE_EVENT

            SendMoveEvent();

            #endregion

        }

        /// <summary>
        /// Decides whether this frame's pointer movement becomes a PointerMoveEvent, and where it
        /// is sent.
        /// </summary>
        private void SendMoveEvent()
        {
            // Allow scrolling without moving pointer off listview element

            var listViewIsNearestAncestor =
                _pointedElement.HasAncestorOfType<ListView>(out var ancestorListView, 8);

            // While pressed inside a ListView, small vertical drags send no move event, which
            // keeps the gesture on the list. With the default of 80, a press at y 300 moved to y
            // 350 is held back, while y 390 is sent.
            if(pressed)
            {
                var pointerIsScrollingListView =
                    (Mathf.Abs(pixelUV.y - _pixelUVOnPress.y) < scrollVerticalDragThreshold);

                if(listViewIsNearestAncestor && pointerIsScrollingListView)
                {
                    return;
                }
            }

            if(_moveEventFramesSkippedSincePointerDownOnDropdown < moveEventFramesToSkipAfterPointerDownOnDropdown)
            {
                _moveEventFramesSkippedSincePointerDownOnDropdown++;

                return;
            }

            // Movements under 2 panel pixels since last frame are dropped.
            if(Vector2.Distance(pixelUV, _pixelUVLastFrame) < 2f) { return; }

            var pointerMoveEvent = PointerMoveEvent.GetPooled(Touch(TouchPhase.Moved, pixelUV, _pixelUVLastFrame));

            // For elements inside a ListView, the event goes to the ListView's parent when that
            // parent is itself a ListView, and otherwise to the ListView, instead of the picked
            // element.
            if(listViewIsNearestAncestor)
            {
                if(ancestorListView.parent is ListView listviewParent)
                {
                    listviewParent.SendEvent(pointerMoveEvent);
                }
                else
                {

                    ancestorListView.SendEvent(pointerMoveEvent);
                }

                return;
            }

            _pointedElement.SendEvent(pointerMoveEvent);
        }

        private void UpdateTooltipsPanelParent()
        {
            var tooltipsPanel = MixedRealityGUI.Instance.tooltipsPanel;

            // The tooltips panel is never made its own parent, and ParentPanel is only assigned
            // when it changes.
            if(mixedRealityGUIPanel == tooltipsPanel) { return; }

            if(tooltipsPanel.ParentPanel != mixedRealityGUIPanel) { tooltipsPanel.ParentPanel = mixedRealityGUIPanel; }
        }

    }
}
