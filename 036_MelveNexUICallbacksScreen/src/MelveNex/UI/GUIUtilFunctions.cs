/*
 * Sets the UI Toolkit picking mode, which controls whether an element receives pointer events, on
 * parts of a visual tree. One method finds specific input control types by query and also sets the
 * inner "unity-text-input" element of each text field. The other applies a mode recursively to
 * every descendant but leaves the root element's own mode unchanged.
 */
using System.Linq;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using UnityEngine.UIElements;

namespace MelveNex.UI
{
    public static class GUIUtilFunctions
    {
        public static void FindAllTextFieldsAndButtonsAndSetPickingMode(VisualElement visualElement, PickingMode pickingMode)
        {
            UQueryBuilder<TextFieldSingleLine> queryTextfields = visualElement.Query<TextFieldSingleLine>();
            var textfields = queryTextfields.ToList();
            var buttons = visualElement.Query<IconButtonWithLabel>().ToList();
            var vector3TextFields = visualElement.Query<TextFieldVector3>().ToList();

            foreach (var textfield in textfields)
            {
                // Read-only single-line fields are skipped, so they keep whatever picking mode
                // they already had.
                if (!textfield.isReadOnly)
                {
                    textfield.pickingMode = pickingMode;

                    // Each element has its own picking mode, so the inner input element is set as
                    // well as the outer field.
                    var innerTextField = textfield.Q<VisualElement>("unity-text-input");
                    innerTextField.pickingMode = pickingMode;
                }
            }

            foreach (var button in buttons)
            {
                button.pickingMode = pickingMode;
            }

            // Unlike single-line fields, vector3 fields are set whether or not they are read-only.
            foreach (var vector3TextField in vector3TextFields)
            {
                VisualElement ve = vector3TextField;
                ve.pickingMode = pickingMode;

                var innerTextField = vector3TextField.Q<VisualElement>("unity-text-input");
                innerTextField.pickingMode = pickingMode;
            }
        }

        /// <summary>
        /// Walks the tree depth-first, setting each child before descending into it.
        /// </summary>
        public static void SetPickingModeToAllChildren(VisualElement v, PickingMode pickingMode)
        {
            int childCount = v.childCount;
            // Base case of the recursion; leaf elements end the descent here.
            if (childCount == 0)
            {
                return;
            }

            foreach (var child in v.Children())
            {
                child.pickingMode = pickingMode;
                SetPickingModeToAllChildren(child, pickingMode);
            }
        }
    }
}
