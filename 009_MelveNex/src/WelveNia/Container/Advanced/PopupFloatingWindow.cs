/*
 * Shows a floating popup with a heading, a message, an optional image, an optional checkbox and
 * accept/cancel buttons. The parameterless constructor builds the window, registers the instance
 * in the static AllInstances list and wires the button clicks. The full constructor then fills in
 * the content, adds the window to the shared popup parent and opens it. Each new popup is offset
 * 20 units from the last element already in that parent, so stacked popups cascade. Pressing
 * either button runs its callback first and then hides the window, which also removes the instance
 * from AllInstances.
 */
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.Style;
using System;
using System.Collections.Generic;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Advanced
{
    public partial class PopupFloatingWindow : WelveNixVisualElementContainer
    {
        /// <summary>
        /// The element that actually goes into the popup parent and receives all content.
        /// ElementInTree exposes it.
        /// </summary>
        private FloatingWindow1 _floatingWindow;
        /// <summary>
        /// Static registry: instances are added in the constructor and removed only in Hide. A
        /// popup that is never accepted or cancelled stays listed.
        /// </summary>
        public static readonly List<PopupFloatingWindow> AllInstances = new();
        public Label          _popupMessage;

        public TextButtonWithIcon AcceptButton;
        public TextButtonWithIcon CancelButton;
        private Checkbox           _checkbox;
        
        private VisualElement _imageContainer;

        /// <summary>
        /// Cleared in Hide, so each callback can fire at most once through the buttons.
        /// </summary>
        private Action _onAccept;
        private Action _onCancel;

        public VisualElement ElementInTree => _floatingWindow;

        public void SetIcon(string address) {
            _floatingWindow.SetImage(address);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the window, buttons and checkbox exist
        /// before any of them is configured here.
        /// </summary>
        public PopupFloatingWindow(string heading, string message,
                                   string  acceptLabel, string cancelLabel = null, Action onAccept = null, Action onCancel = null,
                                   string  checkboxLabel = null, Action<bool> onCheckboxValueChanged = null,
                                   Texture2D image = null, float imageScale = 1.0f)
            : this() {
            // The image is sized by imageScale. For example, a 64×32 texture at scale 1.5 becomes
            // a 96×48 element.
            if (image != null) {
                VisualElement imageVisualElement = new VisualElement {
                                                                         style = {
                                                                                     width           = imageScale * image.width,
                                                                                     height          = imageScale * image.height,
                                                                                     backgroundImage = new StyleBackground(image)
                                                                                 }
                                                                     };
                _imageContainer.Add(imageVisualElement);
            }
            else {
                // With no image, the empty container is hidden so it takes no space.
                _imageContainer.style.display = DisplayStyle.None;
            }
            
            // The window's position was already computed from the parent's last child during
            // construction, before this add.
            UIToolkitElements.PopupWindowParent.Add(_floatingWindow);

            // Puts the window into its closed state immediately, so the OpenWindow(true) call
            // below opens it from closed.
            CloseWithoutTransition(_floatingWindow);

            _onAccept = onAccept;
            _onCancel = onCancel;

            _popupMessage.text = message;
            AcceptButton.SetLabel(acceptLabel);
            // A null or empty cancel label hides the cancel button and pins it to AlwaysOff.
            if (string.IsNullOrEmpty(cancelLabel)) {
                CancelButton.HideControl();
                CancelButton.WelveNixMods = WelveNixMods.AlwaysOff;
            }
            else {
                CancelButton.ShowControl(false);
                CancelButton.SetLabel(cancelLabel);
            }

            // The checkbox follows the same rule: no label means hidden and AlwaysOff.
            if (string.IsNullOrEmpty(checkboxLabel)) {
                _checkbox.HideControl();
                _checkbox.WelveNixMods = WelveNixMods.AlwaysOff;
            }
            else {
                _checkbox.ShowControl(false);
                _checkbox.SetLabel(checkboxLabel);
            }

            _floatingWindow.SetLabel(heading);
            _floatingWindow.OpenWindow(true);

            // The checkbox callback receives only the new bool value. It is subscribed only when a
            // handler is supplied.
            if (onCheckboxValueChanged != null) {
                _checkbox.Toggle.RegisterValueChangedCallback(evt => { onCheckboxValueChanged(evt.newValue); });
            }

            _floatingWindow.RegisterDragWindow();
        }

        /// <summary>
        /// Drops both callbacks, closes the window, pins it to AlwaysOff and unregisters the
        /// instance from AllInstances.
        /// </summary>
        private void Hide() {
            _onAccept = null;
            _onCancel = null;

            _onCancel = null;
            _floatingWindow.CloseWindow();
            _floatingWindow.WelveNixMods = WelveNixMods.AlwaysOff;

            AllInstances.Remove(this);
        }


        /// <summary>
        /// PopupControlConstructor must run before the click subscriptions, because it is what
        /// creates AcceptButton and CancelButton.
        /// </summary>
        public PopupFloatingWindow() {
            AllInstances.Add(this);
            PopupControlConstructor();
            AcceptButton.Button.clicked += OnAcceptButton;
            CancelButton.Button.clicked += OnCancelButton;
        }

        /// <summary>
        /// The callback runs before Hide, because Hide clears _onAccept.
        /// </summary>
        private void OnAcceptButton() {
            _onAccept?.Invoke();
            Hide();
        }

        /// <summary>
        /// As with accept, the cancel callback runs before Hide clears it.
        /// </summary>
        private void OnCancelButton() {
            _onCancel?.Invoke();
            Hide();
        }
        
        private int GetChildCount(VisualElement parentVisualElement) {
            return parentVisualElement.childCount;
        }

        /// <summary>
        /// Builds the window and its whole content tree. It also chooses the starting position
        /// relative to popups already in the parent.
        /// </summary>
        private void PopupControlConstructor() {
            _floatingWindow = new FloatingWindow1 {
                                                      style = {
                                                                  position = Position.Absolute, maxWidth = 500,
                                                                  height   = new StyleLength(StyleKeyword.Auto)
                                                              },
                                                      name              = "popup-floating-window",
                                                      minimizeButton    = false,
                                                      _iconAddress = "icons-white/alert-circle.png"
                                                  };
            VisualElement popupContainer = UIToolkitElements.PopupWindowParent;
            int           children       = GetChildCount(popupContainer);
            // The first popup in an empty parent gets auto left and top.
            if (children == 0) {
                _floatingWindow.style.left = StyleKeyword.Auto;
                _floatingWindow.style.top  = StyleKeyword.Auto;
            }
            else {
                // Otherwise it cascades from the parent's last child. For example, a child
                // translated to (40, 40) places the new window at (60, 60).
                VisualElement child = popupContainer.ElementAt(children - 1);
                float         x     = child.style.translate.value.x.value;
                float         y     = child.style.translate.value.y.value;
                // A NaN translate component is logged and treated as 0, so that popup lands at
                // offset 20 on that axis.
                if (float.IsNaN(x)) {
                    Debug.LogError("Overriding NaN FloatingWindow1 child translate X");
                    x = 0;
                }

                if (float.IsNaN(y)) {
                    Debug.LogError("Overriding NaN FloatingWindow1 child translate Y");
                    y = 0;
                }

                Translate translate = new(x + 20f, y + 20f);
                _floatingWindow.style.translate = new StyleTranslate(translate);
            }

            // PostInit runs before the close button is hidden and the transition classes are
            // added.
            _floatingWindow.PostInit();
            _floatingWindow.HideCloseButton();

            // These classes drive the fade and shrink animation used when the window opens and
            // closes.
            _floatingWindow.AddToClassList("transition-panel");
            _floatingWindow.AddToClassList("transition-trigger");
            _floatingWindow.AddToClassList("fade-close");
            _floatingWindow.AddToClassList("shrink-shift-left-close");

            // Bottom section, stacked top to bottom: checkbox, separator, then the button row.
            VisualElement singleCheckboxContainer = new() {
                                                              style = {
                                                                          bottom = 0,
                                                                          width = new StyleLength(new Length(100, LengthUnit.Percent))
                                                                      }
                                                          };
            _checkbox = new Checkbox {
                                         name = "popup-checkbox"
                                     };
            _checkbox.PostInit();


            Separator            separator             = new();
            VisualElement        buttonsHorizontalGroup = new() {
                                                                 style = {
                                                                             flexDirection  = FlexDirection.Row,
                                                                             justifyContent = Justify.SpaceAround,
                                                                             marginLeft     = 0,
                                                                             marginRight    = 0,
                                                                             marginTop      = 8,
                                                                             marginBottom   = 8
                                                                         }
                                                             };
            // Accept and cancel get their default labels and icons here. The full constructor
            // replaces the labels.
            AcceptButton = new TextButtonWithIcon {
                                                      IconAddress = "icons-white/check.png",
                                                      Label       = "Accept",
                                                      name        = "popup-button-1"
                                                  };
            AcceptButton.AddToClassList("petrol");
            CancelButton = new TextButtonWithIcon {
                                                      IconAddress = "icons-white/x.png",
                                                      Label       = "Cancel",
                                                      name        = "popup-button-2"
                                                  };
            CancelButton.AddToClassList("petrol-light-ghost");
            AcceptButton.PostInit();
            CancelButton.PostInit();

            VisualElement content = new() {
                                              style = {
                                                          marginLeft   = 20,
                                                          marginRight  = 20,
                                                          marginTop    = 20,
                                                          marginBottom = 20
                                                      }
                                          };
            // The full constructor overwrites this text with its message argument.
            _popupMessage = new Label {
                                          text                    = "This mesh is too large to make it double sided. This will cause that only one side of the mesh will be interactable. You can change the side on the inspector under the option <b>Invert Mesh</b>.",
                                          displayTooltipWhenElided = true,
                                          name                     = "popup-message"
                                      };
            // Normal white space lets long messages wrap within the 500-unit maximum width.
            _popupMessage.style.whiteSpace = WhiteSpace.Normal;
            content.Add(_popupMessage);

            _imageContainer = new VisualElement {
                                                    style = {
                                                                flexDirection = FlexDirection.Row, justifyContent = Justify.Center
                                                            }
                                                };

            buttonsHorizontalGroup.Add(AcceptButton);

            buttonsHorizontalGroup.Add(CancelButton);
            singleCheckboxContainer.Add(_checkbox);

            singleCheckboxContainer.Add(separator);


            singleCheckboxContainer.Add(buttonsHorizontalGroup);
            // The children are added in a fixed order: message, image, then the bottom section.
            _floatingWindow.Add(content);
            _floatingWindow.Add(_imageContainer);
            _floatingWindow.Add(singleCheckboxContainer);
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<PopupFloatingWindow, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// Elements created from UXML get PostInit after the base traits are applied.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc) {
                base.Init(ve, bag, cc);
                (ve as PopupFloatingWindow).PostInit();
            }
        }
    }
}
