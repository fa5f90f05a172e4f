/*
 * Builds an annotation tag block from a UXML template and exposes its inner controls as fields.
 * The constructor instantiates the template, adds it to the element's hierarchy, and then finds
 * each named control by query. UxmlFactory and UxmlTraits let the element be declared in UXML, and
 * Preserve keeps them from being stripped.
 */
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls.TextFields;
using WelveNia.NavigationalControls.Sliders;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Blocks
{
    public class TagBlockControl : VisualElement
    {
        public readonly Toggle renderToggle;
        public readonly Slider labelSizeSlider;
        public readonly Slider pointSizeSlider;

        [Preserve]
        public new class UxmlFactory : UxmlFactory<TagBlockControl, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits { }

        public readonly Button sphereCallout;
        public readonly Button squareCallout;
        public readonly Button arrowCallout;
        public readonly TextFieldSingleLine BlockName;
        public readonly Button dropDownButton;

        public TagBlockControl()
        {
            var content = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Annotations/annotation-block-tag.uxml").Instantiate();
            hierarchy.Add(content);

            // Queries run only after the template is attached. If a named element is absent, Q
            // returns null, and reading its inner control throws.
            renderToggle = this.Q<SwitchControl>("render-toggle").Toggle;
            labelSizeSlider = this.Q<SliderStandard>("label-size").BasicSlider;
            pointSizeSlider = this.Q<SliderStandard>("point-size").BasicSlider;
            sphereCallout = this.Q<IconButtonWithLabel>("sphere-callout").Button;
            squareCallout = this.Q<IconButtonWithLabel>("cube-callout").Button;
            arrowCallout = this.Q<IconButtonWithLabel>("arrow-callout").Button;
            BlockName = this.Q<TextFieldSingleLine>("block-name");
            dropDownButton = this.Q<IconButtonWithLabel>("more-options-button").Button;
        }


    }
}
