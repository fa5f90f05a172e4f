/*
 * Mirrors a Unity TouchScreenKeyboard into a UI Toolkit TextField in a mixed reality panel.
 * OpenKeyboard opens the keyboard with the focused field's value. WorldUIToolkit.Update then calls
 * UpdateKeyboard each frame while Keyboard is non-null. UpdateKeyboard detects the open and close
 * transitions, switches the focused panel's anchor to world space while the keyboard is up,
 * forwards the per-frame key lists and copies the keyboard's text and selection into the field.
 * KeyboardFocusedPanel and KeyboardFocusedTextField are shared static state and must be set before
 * the keyboard is opened or updated.
 */
using MelveNex.UI.MixedReality.Panel;
using MelveNex.Core.PrimalRoutines;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.UI.MixedReality.KeyboardInput
{
    // Keyboard events (pooled)
    // https://docs.unity3d.com/2021.3/Documentation/ScriptReference/UIElements.KeyboardEventBase-1.html
    public static class MixedRealityKeyboardHelpers
    {
        #region KEYBOARD_INPUT
        /// <summary>
        /// Every KeyCode enum value, filled once by the static constructor and polled by
        /// KeyboardInputUpdater.
        /// </summary>
        public static readonly List<KeyCode> KeyCodes = new List<KeyCode>();
        public static readonly List<KeyCode> KeysDownThisFrame = new List<KeyCode>();
        public static readonly List<KeyCode> KeysUpThisFrame   = new List<KeyCode>();

        public static MixedRealityGUIPanel KeyboardFocusedPanel { get; set; }
        public static TextField KeyboardFocusedTextField        { get; set; }

        /// <summary>
        /// Holds the panel anchor saved when the keyboard became active, so it can be restored when
        /// the keyboard closes.
        /// </summary>
        private static Anchor _keyboardFocusedPanelAnchorBeforeKeyboardOpened;
        #endregion

        public static TouchScreenKeyboard Keyboard { get; private set; }

        /// <summary>
        /// Edge detector for UpdateKeyboard: comparing it with Keyboard.active tells apart the
        /// frame the keyboard opened, the frame it closed, and frames in between.
        /// </summary>
        private static bool _keyboardActiveLastFrame;

        /// <summary>
        /// Last text and selection pushed into the field; DirectKeyboardTextUpdate only writes to
        /// the field when the keyboard's values differ from these.
        /// </summary>
        private static string _lastKeyboardText;
        private static RangeInt _lastKeyboardSelection;

        static MixedRealityKeyboardHelpers()
        {
            foreach(var keyCode in Enum.GetValues(typeof(KeyCode)))
            {
                KeyCodes.Add((KeyCode) keyCode);
            }
        }

        internal static void OpenKeyboard()
        {
            Debug.Log($"OpenKeyboard");

            Keyboard =
                TouchScreenKeyboard.Open(string.Copy(KeyboardFocusedTextField.value),
                                         TouchScreenKeyboardType.Default,
                                         autocorrection: false,
                                         multiline:      false,
                                         secure:         false,
                                         alert:          false);
        }


        private static void OnKeyboardOpened()
        {
            Debug.Log($"OnKeyboardOpened");

            // Selection setup is deferred by 0.1 seconds instead of running in the same frame the
            // keyboard is first seen active.
            StaticCoroutineManager.DoActionAfterSeconds(InitializeKeyboardSelection, 0.1f);
        }

        private static void OnKeyboardClosed()
        {
            Debug.Log($"OnKeyboardClosed");

            // Clears the keyboard's text and caret 0.1 seconds after closing, so its old contents
            // are not carried into the next edit session.
            StaticCoroutineManager.DoActionAfterSeconds(() =>
            {
                Keyboard.text      = "";
                Keyboard.selection = new RangeInt(0, 0);
            }, 0.1f);
        }

        private static void SendKeyboardEvents()
        {
            foreach(var keyCode in KeysDownThisFrame)
            {
                // No character is sent; the text itself arrives through DirectKeyboardTextUpdate.
                KeyboardFocusedTextField.SendEvent(KeyDownEvent.GetPooled('\0', keyCode));
            }

            // The character is the first letter of the key's enum name, e.g. KeyCode.Return gives
            // 'R' and KeyCode.A gives 'A'.
            foreach(var keyCode in KeysUpThisFrame)
            {
                KeyboardFocusedTextField.SendEvent(KeyUpEvent.GetPooled(keyCode.ToString()[0], keyCode));
            }
        }

        /// <summary>
        /// Seeds the keyboard with the field's current text and puts the caret at its end, e.g.
        /// "abc" gives selection (3, 0). It records both values so the next
        /// DirectKeyboardTextUpdate does not treat them as a user edit.
        /// </summary>
        private static void InitializeKeyboardSelection()
        {
            Debug.Log($"InitializeKeyboardSelection");

            var previousText = string.Copy(KeyboardFocusedTextField.text);
            Keyboard.text = previousText;
            _lastKeyboardText = previousText;

            KeyboardFocusedTextField.SelectRange(previousText.Length, previousText.Length);

            var previousSelection = new RangeInt(previousText.Length, 0);

            try
            {
                Keyboard.selection = previousSelection;
            }
            catch(Exception e)
            {
                Debug.LogException(e);

                Debug.LogError($"XR keyboard initialization failed. Setting default keyboard selection, cursor at beginning.");

                previousSelection  = new RangeInt(0, 0);
                Keyboard.selection = previousSelection;
            }

            _lastKeyboardSelection = previousSelection;
        }

        /// <summary>
        /// The order matters: open and close transitions are handled before the key events and the
        /// text copy, and the closed branch returns early, so nothing is forwarded while the
        /// keyboard is inactive.
        /// </summary>
        internal static void UpdateKeyboard()
        {
            if(Keyboard.active)
            {
                if(!_keyboardActiveLastFrame)
                {
                    _keyboardFocusedPanelAnchorBeforeKeyboardOpened = KeyboardFocusedPanel.PanelAnchor;

                    // The panel stays anchored in world space while the keyboard is up.
                    KeyboardFocusedPanel.PanelAnchor = Anchor.World;
                }
            }
            else
            {
                if(_keyboardActiveLastFrame)
                {
                    KeyboardFocusedPanel.PanelAnchor = _keyboardFocusedPanelAnchorBeforeKeyboardOpened;

                    OnKeyboardClosed();
                }

                _keyboardActiveLastFrame = false;

                return;
            }

            if(!_keyboardActiveLastFrame)
            {
                OnKeyboardOpened();
            }

            _keyboardActiveLastFrame = true;

            SendKeyboardEvents();

            DirectKeyboardTextUpdate();
        }

        private static void DirectKeyboardTextUpdate()
        {
            // Keyboard text is copied into the field's value only when it changed since the last
            // copy, which avoids re-sending an unchanged value every frame.
            if(!Keyboard.text.Equals(_lastKeyboardText))
            {
                KeyboardFocusedTextField.value = string.Copy(Keyboard.text);

                _lastKeyboardText = string.Copy(Keyboard.text);
            }

            if(!Keyboard.selection.Equals(_lastKeyboardSelection))
            {
                try
                {
                    // RangeInt is start plus length, so a keyboard selection of start 3 and length
                    // 2 selects characters 3 to 5 in the field.
                    KeyboardFocusedTextField.SelectRange(Keyboard.selection.start, Keyboard.selection.end);

                    _lastKeyboardSelection = new RangeInt(Keyboard.selection.start, Keyboard.selection.length);
                }
                catch(Exception e)
                {
                    // The last selection is only recorded when SelectRange succeeds, so a failed
                    // selection is tried again on the next frame.
                    Debug.LogException(e);
                }
            }
        }
    }
}
