/*
 * Builds the clip annotation panel from its UXML template and exposes a name field, a select
 * button and two switches for enabling the clip and showing or hiding it. The name stays read-only
 * until the edit toggle is checked. Base block lookups run once the template is attached.
 */
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls.TextFields;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;

namespace WelveNia.Container.Blocks
{
    /// <summary>
    /// This class defines a control associated with displaying information in a Clip Container.  Reference the annotation-block-clip.uxml file 
    /// to see how the control was constructed.
    /// </summary>
    public class ClipBlockControl : BlockControl
    {
        /// <summary>
        /// This is the raw TextField inside BlockNameTextFieldSingleLine, exposed so callers can
        /// read or set the text directly.
        /// </summary>
        public readonly TextField BlockName;
        public readonly TextFieldSingleLine BlockNameTextFieldSingleLine;
        private readonly TextFieldSingleLine _noteWelveNixTextField;
        public readonly IconButtonWithLabel SelectButton;
        public readonly SwitchControl ClipEnable;
        public readonly SwitchControl ClipShowHide;

        public ClipBlockControl()
        {
            var uiElement = MelveNexLoader.Addressable<VisualTreeAsset>(
                "UXML_Templates/Containers/Annotations/annotation-block-clip.uxml").Instantiate();

            hierarchy.Add(uiElement);

            // The query runs on the instantiated template, and the raw field is taken from the
            // result; if "block-name" is missing, the next line throws a NullReferenceException.
            BlockNameTextFieldSingleLine = uiElement.Q<TextFieldSingleLine>("block-name");
            BlockName = BlockNameTextFieldSingleLine.TextFieldElement;
            SelectButton = this.Q<IconButtonWithLabel>("select-button");
            ClipEnable = this.Q<SwitchControl>("clip-block-enable");
            ClipShowHide = this.Q<SwitchControl>("clip-block-show-hide");
            
            var editBlock = uiElement.Q<IconButtonWithLabel>("edit-block");
            // The field starts locked; the toggle callback activates it only while the toggle is
            // checked and deactivates it otherwise.
            BlockNameTextFieldSingleLine.DeactivateField();
            editBlock.RegisterToggleState(() =>
            {
                if (editBlock.ToggleStateChecked)
                {
                    BlockNameTextFieldSingleLine.ActivateField();
                }
                else
                {
                    BlockNameTextFieldSingleLine.DeactivateField();
                }
            });
            
            // Kept after hierarchy.Add so base-class lookups can find elements from the template.
            QueryBaseBlockElements();
        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<ClipBlockControl, UxmlTraits>
        {
        }

        /// <summary>
        /// Uses WelveNixUxmlTraits rather than the plain VisualElement traits, so attributes
        /// handled there also apply to this block.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            /// <summary>
            /// Defines no attributes of its own; everything comes from WelveNixUxmlTraits.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
