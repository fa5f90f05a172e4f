/*
 * Builds the callout annotation panel by instantiating a UXML template, attaching it, and binding
 * public fields to named elements so outside code can attach behavior to them. The block name
 * field stays locked until an edit toggle is checked. The base block elements are queried only
 * after the template is in the hierarchy.
 */
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls.TextFields;
using WelveNia.NavigationalControls.Sliders;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;

namespace WelveNia.Container.Blocks
{
    public class CalloutBlockControl : BlockControl
    {
        public readonly IconButtonWithLabel SelectButton;
        public readonly SwitchControl renderToggle;
        public readonly SliderStandard labelSizeSlider;
        public readonly SliderStandard pointSizeSlider;
        /// <summary>
        /// The three shape buttons get no handlers in this class; whoever owns the control attaches
        /// them.
        /// </summary>
        public readonly IconButtonWithLabel sphereCallout;
        public readonly IconButtonWithLabel squareCallout;
        public readonly IconButtonWithLabel arrowCallout;
        public readonly TextFieldSingleLine BlockName;

        public CalloutBlockControl()
        {
            var calloutBlockControl =
                MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Annotations/annotation-block-callout.uxml")
                    .Instantiate();
            hierarchy.Add(calloutBlockControl);
                    
            SelectButton = this.Q<IconButtonWithLabel>("select-button");
            renderToggle = this.Q<SwitchControl>("render-toggle");
            labelSizeSlider = this.Q<SliderStandard>("label-size");
            pointSizeSlider = this.Q<SliderStandard>("point-size");
            sphereCallout = this.Q<IconButtonWithLabel>("sphere-callout");
            // The square callout field is bound to the element named "cube-callout", so a rename
            // in the UXML must match this string.
            squareCallout = this.Q<IconButtonWithLabel>("cube-callout");
            arrowCallout = this.Q<IconButtonWithLabel>("arrow-callout");
            BlockName = this.Q<TextFieldSingleLine>("block-name");
            
            var editBlock = calloutBlockControl.Q<IconButtonWithLabel>("edit-block");
            // The field starts locked; the callback below reads the toggle's current state on
            // every change and sets the field to match.
            BlockName.DeactivateField();
            editBlock.RegisterToggleState(() =>
            {
                if (editBlock.ToggleStateChecked)
                {
                    BlockName.ActivateField();
                }
                else
                {
                    BlockName.DeactivateField();
                }
            });
            
            // Runs last so any lookups in the base class can see the freshly added template.
            QueryBaseBlockElements();
        }
        
        /// <summary>
        /// Preserve keeps the factory from being stripped in builds, so UXML can still create this
        /// element by type.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<CalloutBlockControl, UxmlTraits> { }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            /// <summary>
            /// Only forwards to the base, so this block reads no extra UXML attributes.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
