/*
 * Shows a single shared popup with a message, an accept button, an optional cancel button and an
 * optional checkbox. Setup finds the controls and hooks up the buttons, and it must run before
 * Show. Show stores the callbacks in static fields, so only one popup is live at a time, and later
 * calls either wait or give up. Either button runs its own callback, then the checkbox callback,
 * and then Hide clears the stored callbacks and closes the window.
 */
using System;
using System.Threading.Tasks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Settings;
using WelveNia.Container;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace MelveNex.Core.GUI.WelveNia
{
    public static class PopupWindow
    {
        public static bool IsShowing;

        /// <summary>
        /// Re-read from UIToolkitElements on every access rather than cached.
        /// </summary>
        private static FloatingWindow1 _popupWindow => UIToolkitElements.PopupWindow;
        private static Label _popupMessage;


        public static TextButtonWithIcon AcceptButton;
        public static TextButtonWithIcon CancelButton;
        private static Checkbox _checkbox;
        /// <summary>
        /// Read this inside the callbacks to learn the checkbox state at the moment a button was
        /// pressed.
        /// </summary>
        public static bool CheckboxValue => _checkbox.Toggle.value;

        private static Action _onAccept;
        private static Action _onCancel;
        private static Action _onCheckboxChanged;

        private static BoolSetting _checkboxSettingToWrite;

        public static void Setup()
        {
            _popupWindow.style.height = StyleKeyword.Auto;
            _popupWindow.style.maxWidth = 500;
            _popupWindow.HideCloseButton();
            _popupMessage = UIToolkitElements.PopupWindow.Q<Label>("popup-message");
            AcceptButton = UIToolkitElements.PopupWindow.Q<TextButtonWithIcon>("popup-button-1");
            CancelButton = UIToolkitElements.PopupWindow.Q<TextButtonWithIcon>("popup-button-2");
            _checkbox = UIToolkitElements.PopupWindow.Q<Checkbox>("popup-checkbox");

            // These are event subscriptions, so calling Setup a second time would make each click
            // run the handlers twice.
            AcceptButton.Button.clicked += OnAcceptButton;
            CancelButton.Button.clicked += OnCancelButton;
        }

        public static async Task Show(string heading, string message, string acceptLabel, string cancelLabel = null,
            Action onAccept = null, Action onCancel = null, string checkboxLabel = null, Action onCheckboxChanged = null, bool queueIfAlreadyShowing = true)
        {
            // Queued callers poll every 100 ms until the current popup hides. When nothing is
            // showing, no await happens and the popup opens synchronously. With queueing off and a
            // popup visible, the call returns at once and its callbacks are never stored.
            if (queueIfAlreadyShowing)
                while (IsShowing)
                {
                    await Task.Delay(100);
                }
            else if (IsShowing)
                return;
                
                _onAccept = onAccept;
                _onCancel = onCancel;
                _onCheckboxChanged = onCheckboxChanged;

                _popupMessage.text = message;
                AcceptButton.SetLabel(acceptLabel);

                // A null or empty cancel label hides the cancel button; the checkbox label below
                // follows the same rule.
                if (string.IsNullOrEmpty(cancelLabel))
                    CancelButton.HideControl();
                else
                {
                    CancelButton.ShowControl();
                    CancelButton.SetLabel(cancelLabel);
                }

                if (string.IsNullOrEmpty(checkboxLabel))
                    _checkbox.HideControl();
                else
                {
                    _checkbox.ShowControl();
                    _checkbox.SetLabel(checkboxLabel);
                }

                _popupWindow.SetLabel(heading);
                _popupWindow.OpenWindow(false);
                IsShowing = true;
        }

        private static void Hide()
        {
            _onAccept = null;
            _onCancel = null;
            _onCancel = null;
            _popupWindow.CloseWindow();
            IsShowing = false;
        }

        private static void OnAcceptButton()
        {
            _onAccept?.Invoke();
            // Runs after the accept or cancel callback, whichever button was pressed, and before
            // Hide clears the stored state.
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
