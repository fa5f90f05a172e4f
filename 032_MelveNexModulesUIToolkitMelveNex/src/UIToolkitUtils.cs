/*
 * Recursive helpers that walk a VisualElement tree depth-first through Children() and set
 * pickingMode on input elements in bulk. Both return at leaves with no children. For each matched
 * text field they also set the inner "unity-text-input" element, because picking is decided per
 * element.
 */
using WelveNia.InputControls.TextFields;
using UnityEngine.UIElements;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitUtils
    {
        public static void FindAllTextFieldsAndButtonsAndSetPickingMode(VisualElement v, PickingMode pickingMode)
        {
            // The element passed in is never changed itself; only its descendants are.
            if (v.childCount == 0)
            {
                return;
            }

            foreach (var child in v.Children())
            {
                if (child is Button)
                {
                    child.pickingMode = pickingMode;
                }
                else if (child is TextFieldSingleLine ancientTextField)
                {
                    // The continue skips both the setting and the recursion, so a read-only field
                    // and everything below it keep their picking mode.
                    if(ancientTextField.isReadOnly)
                        continue;
                    
                    child.pickingMode = pickingMode;
                    child.Q<VisualElement>("unity-text-input").pickingMode = pickingMode;
                }

                // Matched buttons and fields are also searched for nested matches.
                FindAllTextFieldsAndButtonsAndSetPickingMode(child, pickingMode);
            }
        }
        /// <summary>
        /// Sets the picking mode on TextField children at this level and at every deeper level.
        /// </summary>
        public static void FindAllTextFieldsAndSetPickingMode(VisualElement v, PickingMode pickingMode)
        {
            if (v.childCount == 0)
            {
                return;
            }

            foreach (var child in v.Children())
            {
                if (child is TextField) 
                {
                    child.pickingMode = pickingMode;
                    // Without this, the inner input element could still be picked even though the
                    // field itself ignores the pointer.
                    child.Q<VisualElement>("unity-text-input").pickingMode = pickingMode;
                }

                FindAllTextFieldsAndSetPickingMode(child, pickingMode);
            }
        }
    }
}
