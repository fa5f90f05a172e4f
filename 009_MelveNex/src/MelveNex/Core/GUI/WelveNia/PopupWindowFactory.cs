/*
 * Drives one shared popup window through static state. Setup must run first: it finds the message
 * label, both buttons and the checkbox inside the window by name and wires their clicks. Show
 * waits for or skips any popup already open, stores the callbacks, fills in the text, buttons and
 * checkbox, opens the window and sets IsShowing. Either button runs its own callback and then the
 * checkbox callback, and Hide closes the window and clears IsShowing for the next Show.
 */
using System;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using WelveNia.Container;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using UnityEngine.UIElements;
using UIToolkitElements = MelveNex.Core.Data.GUI.UIToolkitElementsQueries.UIToolkitElements;

#nullable enable

namespace MelveNex.Core.GUI.WelveNia
{
    [Obsolete("Use PopupFloatingWindow control instead.")]
    public static class PopupWindowFactory
    {
        /// <summary>
        /// Set true at the end of Show and false in Hide; Show uses it to queue or drop overlapping
        /// popups.
        /// </summary>
        public static bool IsShowing;
        private static Label _popupMessage = null!;
        public static TextButtonWithIcon AcceptButton = null!;
        public static TextButtonWithIcon CancelButton = null!;
        private static Checkbox _checkbox = null!;

        private static FloatingWindow1 StaticPopupWindow => UIToolkitElements.StaticPopupWindow;

        /// <summary>
        /// Reading this before Setup fails because the checkbox field is still null.
        /// </summary>
        public static bool CheckboxValue => _checkbox.Toggle.value;

        /// Called from `UIToolkitSetup.cs` which should be attached to the `UIDocument` since `UIDocument` creates
        /// any elements contained within it. 
        public static void Setup()
        {
            // Auto height lets the window grow to fit the message, while width is capped at 500.
            StaticPopupWindow.style.height = new StyleLength(StyleKeyword.Auto);
            StaticPopupWindow.style.maxWidth = 500;
            StaticPopupWindow.HideCloseButton();

            // These names must match the elements inside the popup window, or the fields stay
            // null.
            _popupMessage = UIToolkitElements.StaticPopupWindow.Q<Label>("popup-message");
            AcceptButton = UIToolkitElements.StaticPopupWindow.Q<TextButtonWithIcon>("popup-button-1");
            CancelButton = UIToolkitElements.StaticPopupWindow.Q<TextButtonWithIcon>("popup-button-2");
            _checkbox = UIToolkitElements.StaticPopupWindow.Q<Checkbox>("popup-checkbox");

            AcceptButton.Button.clicked += OnAcceptButton;
            CancelButton.Button.clicked += OnCancelButton;
        }

        private static Action? _onAccept;
        private static Action? _onCancel;
        private static Action? _onCheckboxChanged;
        private static BoolSetting? _checkboxSettingToWrite;

        public static async Task Show(
            string heading,
            string message,
            string acceptLabel,
            string? cancelLabel = null,
            Action? onAccept = null,
            Action? onCancel = null,
            string? checkboxLabel = null,
            Action? onCheckboxChanged = null,
            bool queueIfAlreadyShowing = true)
        {
            // Polls every 100 ms until Hide clears IsShowing. When queueing is off, a call made
            // while a popup is open returns at once and leaves the current callbacks in place.
            if (queueIfAlreadyShowing)
                while (IsShowing)
                    await Task.Delay(100);
            else if (IsShowing)
                return;

            _onAccept = onAccept;
            _onCancel = onCancel;
            _onCheckboxChanged = onCheckboxChanged;

            // --- update content ---
            _popupMessage.text = message;

            // --- handle buttons ---
            AcceptButton.SetLabel(acceptLabel);

            // A null or empty cancel label gives a popup with only the accept button.
            if (string.IsNullOrEmpty(cancelLabel))
                CancelButton.HideControl();
            else
            {
                CancelButton.ShowControl();
                CancelButton.SetLabel(cancelLabel);
            }

            // --- handle checkbox ---
            if (string.IsNullOrEmpty(checkboxLabel))
                _checkbox.HideControl();
            else
            {
                _checkbox.ShowControl();
                _checkbox.SetLabel(checkboxLabel);
            }

            // --- open window ---
            StaticPopupWindow.SetLabel(heading);
            // IsShowing is set only after the window is configured and opened.
            StaticPopupWindow.OpenWindow();

            IsShowing = true;
        }

        /// <summary>
        /// Clearing IsShowing here releases any Show call waiting in its polling loop.
        /// </summary>
        private static void Hide()
        {
            _onAccept = null;
            _onCancel = null;
            _onCancel = null;

            StaticPopupWindow.CloseWindow();
            IsShowing = false;
        }

        /// <summary>
        /// The checkbox callback runs after the button's own callback on either button, so callers
        /// can read CheckboxValue inside it before the window closes.
        /// </summary>
        private static void OnAcceptButton()
        {
            _onAccept?.Invoke();
            _onCheckboxChanged?.Invoke();
            Hide();
        }

        private static void OnCancelButton()
        {
            _onCancel?.Invoke();
            _onCheckboxChanged?.Invoke();
            Hide();
        }
    }
}
