/*
 * Builds the sketch annotation panel: a UXML template is attached, then public fields are bound by
 * name to the drawing controls (pen modes, sliders, switches, undo, redo, clear) for outside code
 * to wire up. The only handler attached here keeps the name field locked until its edit toggle is
 * checked. Base block lookups run last.
 */
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.InputControls.TextFields;
using WelveNia.NavigationalControls.Sliders;
using UnityEngine.UIElements;
using Button = UnityEngine.UIElements.Button;

namespace WelveNia.Container.Blocks
{
    public class SketchBlockControl : BlockControl
    {
        /// <summary>
        /// The only writable field, and this constructor never sets it, so any value comes from
        /// outside after construction.
        /// </summary>
        public ColorPicker ColorPicker;
        public readonly IconButtonWithLabel UndoButton;
        public readonly IconButtonWithLabel RedoButton;
        public readonly SwitchControl ShowToggle;
        public readonly IconButtonWithLabel PenModeFreeHandButton;
        public readonly IconButtonWithLabel PenModePointWiseButton;
        public readonly IconButtonWithLabel PenModeStraightLineButton;
        public readonly IconButtonWithLabel PenModeEraserButton;
        public readonly SwitchControl CastToggle;
        public readonly SliderStandard PenDistanceSlider;
        public readonly IconButtonWithLabel ColorPickerButton;
        public readonly SliderStandard PenSizeSlider;
        public readonly TextFieldSingleLine BlockName;
        public readonly IconButtonWithLabel SelectButton;
        public readonly IconButtonWithLabel ClearButton;
        public readonly SwitchControl PointSourceToggle;

        public SketchBlockControl()
        {
            var uiElement =
                MelveNexLoader.Addressable<VisualTreeAsset>(
                    "UXML_Templates/Containers/Annotations/annotation-block-sketch.uxml").Instantiate();

            hierarchy.Add(uiElement);

            // Each lookup returns null if the template lacks that name; BlockName is used a few
            // lines below, so a missing "block-name-text" throws there.
            BlockName = this.Q<TextFieldSingleLine>("block-name-text");
            ShowToggle = this.Q<SwitchControl>("show-toggle");
            UndoButton = this.Q<IconButtonWithLabel>("undo-button");
            RedoButton = this.Q<IconButtonWithLabel>("redo-button");
            PenModeFreeHandButton = this.Q<IconButtonWithLabel>("pen-mode-freehand-button");
            PenModePointWiseButton = this.Q<IconButtonWithLabel>("pen-mode-pointwise-button");
            PenModeStraightLineButton = this.Q<IconButtonWithLabel>("pen-mode-straightline-button");
            PenModeEraserButton = this.Q<IconButtonWithLabel>("pen-mode-eraser-button");
            CastToggle = this.Q<SwitchControl>("cast-toggle");
            PenDistanceSlider = this.Q<SliderStandard>("pen-distance-slider");
            ColorPickerButton = this.Q<IconButtonWithLabel>("pen-color-picker-button");
            PenSizeSlider = this.Q<SliderStandard>("pen-size-slider");
            SelectButton = this.Q<IconButtonWithLabel>("select-button");
            ClearButton = this.Q<IconButtonWithLabel>("clear-button");
            PointSourceToggle = this.Q<SwitchControl>("point-source-toggle");
            
            BlockName.DeactivateField();
            // This template names its toggle "edit-block-name", unlike the "edit-block" used by
            // the other blocks.
            var editBlockNameButton = uiElement.Q<IconButtonWithLabel>("edit-block-name");
            // The callback reads the toggle on each change: checked activates the name field,
            // unchecked deactivates it.
            editBlockNameButton.RegisterToggleState(() =>
            {
                if (editBlockNameButton.ToggleStateChecked)
                {
                    BlockName.ActivateField();
                }
                else
                {
                    BlockName.DeactivateField();
                }
            });
            
            // Runs after all lookups and the toggle wiring, with the template already in the
            // hierarchy.
            QueryBaseBlockElements();
        }
        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<SketchBlockControl, UxmlTraits> { }

        /// <summary>
        /// There is no Init override, so VisualElement.UxmlTraits alone handles UXML attributes.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
        }
    }
}
