/*
 * Shows a template-based popup with an optional top image, title, main and secondary text, custom
 * content, an optional checkbox and cancel button, and an accept button. The parameterless
 * constructor loads the UXML template by address and queries its named parts. The full constructor
 * configures or hides each part, adds the popup to the shared popup parent, invokes onCreate, and
 * then opens it. Either button runs its callback and then removes the whole popup from the
 * hierarchy.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Advanced
{
    public class SimplePopup : WelveNixVisualElementContainer
    {
        private TemplateContainer _templateContainer;
        private VisualElement     _topImageContainer;

        private Label               _title;
        private Label               _mainText;
        private Label               _secondaryText;
        private Checkbox            _checkbox;
        private TextButtonWithIcon  _cancelButton;
        private TextButtonWithIcon  _acceptButton;

        /// <summary>
        /// Exposed so callers, typically through onCreate, can add their own elements before the
        /// popup opens.
        /// </summary>
        public VisualElement CustomContent;

        /// <summary>
        /// Readonly, so the callbacks are fixed once the constructor returns.
        /// </summary>
        private readonly Action _onAccept;
        private readonly Action _onCancel;

        /// <summary>
        /// Chains to the parameterless constructor so every queried part exists before it is
        /// configured.
        /// </summary>
        public SimplePopup(string      topImageAddress  = null, string title = null, string mainText = null, string secondaryText      = null,
                           bool        showCheckbox     = false,                       string checkboxLabel = "Don't show this again.", Action<bool> onCheckboxValueChanged = null,
                           bool        showCancel       = false,                       string cancelLabel   = "Cancel", Action onCancel = null,
                                                                                       string acceptLabel   = "OK",     Action onAccept = null,
                           System.Action<SimplePopup> onCreate= null)
            : this() {
            if (showCheckbox) {
                // A visible checkbox without a handler is rejected with an exception before
                // anything is added to the tree.
                if (onCheckboxValueChanged == null) {
                    throw new Exception("Popup checkbox should always have onValueChanged if shown.");
                }
                _checkbox.Label.text = checkboxLabel;
                _checkbox.Toggle.RegisterValueChangedCallback(evt => onCheckboxValueChanged(evt.newValue));
            }
            else {
                _checkbox.HideControl();
                _checkbox.WelveNixMods = WelveNixMods.AlwaysOff;
            }
            if (showCancel) {
                _onCancel = onCancel;
                _cancelButton.SetLabel(cancelLabel);
                // OnCancel is subscribed only when the cancel button is shown.
                _cancelButton.Button.clicked += OnCancel;
            }
            else {
                _cancelButton.HideControl();
                _cancelButton.WelveNixMods = WelveNixMods.AlwaysOff;
            }

            _onAccept = onAccept;
            _acceptButton.SetLabel(acceptLabel);
            _acceptButton.Button.clicked += OnAccept;

            SetOrHide(_topImageContainer, topImageAddress);
            SetOrHide(_title,             title);
            // Both texts go through FullJustify before the null check decides whether to show or
            // hide the label.
            SetOrHide(_mainText,          TextHelpers.FullJustify(mainText));
            SetOrHide(_secondaryText,     TextHelpers.FullJustify(secondaryText));

            // The popup is added before onCreate runs, so the callback sees an element that is
            // already in the tree.
            UIToolkitElements.PopupWindowParent.Add(this);
            
            onCreate?.Invoke(this);

            // Reset to closed without a transition, then Open animates it into view.
            CloseWithoutTransition(this);
            Open(this);
        }

        /// <summary>
        /// Only null hides the container. Any other string, including an empty one, is passed to
        /// the addressable loader.
        /// </summary>
        private static void SetOrHide(VisualElement imageContainer, string imageAddress) {
            if (imageAddress != null) {
                Texture2D texture = MelveNexLoader.Addressable<Texture2D>(imageAddress);
                imageContainer.style.backgroundImage = new StyleBackground(texture);
            }
            else {
                imageContainer.style.display = DisplayStyle.None;
            }
        }
        
        /// <summary>
        /// Sets the text, or hides the label when the text is null.
        /// </summary>
        private static void SetOrHide(TextElement label, string text) {
            if (text != null) {
                label.text = text;
            }
            else {
                label.style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// Used by the UXML factory. It only builds the template and wires no buttons, which is
        /// left to the full constructor.
        /// </summary>
        public SimplePopup() {
            InstantiateTemplate();
        }

        private void InstantiateTemplate() {
            // The template is loaded by its address every time a popup is constructed.
            VisualTreeAsset templateAsset =
                MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/simple-popup.uxml");

            _templateContainer = templateAsset.Instantiate();

            _templateContainer.style.alignItems     = Align.Center;
            _templateContainer.style.justifyContent = Justify.Center;

            Add(_templateContainer);
            _topImageContainer = _templateContainer.Q<VisualElement>("top-image");
            _title             = _templateContainer.Q<Label>("title");
            _mainText          = _templateContainer.Q<Label>("main-text");
            _secondaryText     = _templateContainer.Q<Label>("secondary-text");

            CustomContent = _templateContainer.Q<VisualElement>("custom-content");

            // Takes the first Checkbox in the template, since it is queried without a name.
            _checkbox     = _templateContainer.Q<Checkbox>();
            _acceptButton = _templateContainer.Q<TextButtonWithIcon>("accept-button");
            _cancelButton = _templateContainer.Q<TextButtonWithIcon>("cancel-button");
        }

        /// <summary>
        /// Removes this whole popup element, template included, from its parent after the callback.
        /// </summary>
        private void OnCancel() {
            _onCancel?.Invoke();
            RemoveFromHierarchy();
        }

        private void OnAccept() {
            _onAccept?.Invoke();
            RemoveFromHierarchy();
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<SimplePopup, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
        }
    }
}
