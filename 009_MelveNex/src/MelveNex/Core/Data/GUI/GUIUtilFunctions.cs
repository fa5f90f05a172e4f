/*
 * Switches groups of UI Toolkit elements between interactive and inert. Text fields are toggled
 * through their read-only flag, while buttons, vector fields and whole subtrees are toggled
 * through their picking mode, which decides whether pointer events reach an element.
 * SetButtonEnabled also adds or removes the disabled USS class so the button's look follows its
 * state.
 */
using System;
using System.Linq;
using WelveNia.InputControls.TextFields;
using WelveNia.InputControls.TextFields;
using UnityEngine.Assertions;
using WelveNia.InputControls.Buttons;
using Humanizer;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.GUI
{
    public static class GUIUtilFunctions
    {
        private const string DisabledClassName = "unity-disabled";

        /// <summary>
        /// The two Picking modes: PickingMode.Ignore and PickingMode.Position . We can make the whole children in the CanvasSelectionAndTransform
/// moveable with that, or not moveable.
        /// </summary>
        public static void FindAllTextFieldsAndButtonsAndSetPickingMode(VisualElement visualElement, PickingMode pickingMode)
        {
            // Each query is copied into a list first, so the loops below act on a fixed set of
            // matching elements from visualElement's subtree.
            var textFields = visualElement.Query<TextFieldSingleLine>().ToList();
            var buttons = visualElement.Query<IconButtonWithLabel>().ToList();
            var vector3Fields = visualElement.Query<TextFieldVector3>().ToList();
            foreach (var textField in textFields)
            {
                // Text fields keep their picking mode; Ignore makes them read-only and Position
                // makes them editable, as ActivateOrDeactivateTextField maps it.
                ActivateOrDeactivateTextField(pickingMode, textField);
            }

            foreach (var button in buttons)
            {
                button.pickingMode = pickingMode;
            }

            foreach (var vector3 in vector3Fields)
            {
                vector3.pickingMode = pickingMode;
                // Picking mode is set per element, so the inner input has to be switched as well,
                // or it would still take pointer events while the outer field ignores them.
                var textInput = vector3.Q("unity-text-input");
                textInput.pickingMode = pickingMode;
            }
        }

        internal static void ActivateOrDeactivateTextField(PickingMode pickingMode, TextFieldSingleLine textField)
        {
            // Fields marked always read-only are left as they are, so enabling a group never makes
            // them editable.
            if (textField.isAlwaysReadOnly)
            {
                return;
            }

            switch (pickingMode)
            {
                case PickingMode.Position:
                    textField.isReadOnly = false;
                    break;
                case PickingMode.Ignore:
                    textField.isReadOnly = true;
                    break;
                // Any value other than the two known picking modes throws instead of being
                // ignored.
                default:
                    throw new ArgumentOutOfRangeException(nameof(pickingMode), pickingMode, null);
            }
        }

        private static VisualElement GetButtonEventHandler(Button button)
        {
            // SetButtonEnabled needs the button to contain an element named event-handler, because
            // it sets that element's picking mode without a null check.
            var eventHandler = button.Q("event-handler");
            return eventHandler;
        }

        public static void SetButtonEnabled(Button button, bool enabled)
        {
            var eventHandler = GetButtonEventHandler(button);
            if (enabled)
            {
                // unity-disabled is the USS class UI Toolkit uses for disabled styling; only the
                // class is changed here, not the button's enabled state, so blocking input rests
                // on the picking modes below.
                button.RemoveFromClassList(DisabledClassName);
                button.pickingMode = PickingMode.Position;
                eventHandler.pickingMode = PickingMode.Position;
            }
            else
            {
                button.AddToClassList(DisabledClassName);
                button.pickingMode = PickingMode.Ignore;
                eventHandler.pickingMode = PickingMode.Ignore;
            }
        }

        /// <summary>
        /// Recurses depth first through every descendant of v, but leaves v's own picking mode
        /// unchanged.
        /// </summary>
        public static void SetPickingModeToAllChildren(VisualElement v, PickingMode pickingMode)
        {
            if (v.childCount == 0)
            {
                return;
            }
            foreach (var visualElement in v.Children())
            {
                visualElement.pickingMode = pickingMode;
                SetPickingModeToAllChildren(visualElement, pickingMode);
            }
        }
    }
}
