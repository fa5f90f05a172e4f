/*
 * Builds a quick-bar panel of gizmo controls entirely in code: a collapsible "Gizmos" section with
 * a tab frame of four mode buttons (move, rotate, scale, none), then a settings section with two
 * checkboxes, a separator and a size slider. Each child is configured, post-initialised and
 * attached in the constructor. The buttons, checkboxes and slider are kept in public fields so
 * other code can wire their behaviour. The two static helpers follow one order for every child:
 * set properties, call PostInit, add to the parent, return the instance.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.WelveNia;
using WelveNia;
using WelveNia.Container;
using WelveNia.Container.Advanced;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.SelectionToggles;
using WelveNia.NavigationalControls.Sliders;
using WelveNia.Style;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace WelveNia.Advanced
{
    /// <summary>
    /// The Quickbar control class that manages the Gizmo functionality. This parallels the control that
    /// has been created for the quickbars.
    /// </summary>
    public class GizmoQuickBarControl : QuickBarPanel
    {
        public IconButtonWithLabel GizmoMoveButton;
        public IconButtonWithLabel GizmoRotateButton;
        public IconButtonWithLabel GizmoScaleButton;
        public IconButtonWithLabel GizmoNoneButton;
        public Checkbox GizmoLocalToggle;
        public Checkbox Gizmo2DToggle;
        public SliderStandard GizmoSizeSlider;

        /// <summary>
        /// Selected gizmo mode; it starts as Unset rather than any of the four modes the buttons
        /// offer.
        /// </summary>
        public TransformGizmoType ActiveGizmoType = TransformGizmoType.Unset;

        public GizmoQuickBarControl()
        {
            name = "gizmos-quickbar-panel";
            AddToClassList("transition-panel");
            AddToClassList("qb-element-close-pivot-right");
            AddToClassList("quickbar-inspector-control");

            // The panel registers its transition trigger and runs its own PostInit after its class
            // list is set and before any children are added.
            this.AddTransitionTrigger(0);
            PostInit();
            
            var mainExpandDown = new ExpandDown(){ name = "inspector-transform-gizmo-controls" };
            // Label text and icon address are assigned before PostInit, which is called only once
            // they are in place.
            mainExpandDown.ListElement._label1Text = "Gizmos";
            mainExpandDown.ListElement._iconAddress = "Icons/custom-icons/gizmo4.png";
            mainExpandDown.PostInit();
            Add(mainExpandDown);
            
            var gizmoTypeFrame = new TabsFrame();
            mainExpandDown.Add(gizmoTypeFrame);

            GizmoMoveButton = AddIconButtonWithLabel(gizmoTypeFrame,"Move","from_blender/gizmo_icon1_color.png","move-gizmo-button");
            GizmoRotateButton = AddIconButtonWithLabel(gizmoTypeFrame,"Rotate","from_blender/gizmo_icon3_color.png","rotate-gizmo-button");
            GizmoScaleButton = AddIconButtonWithLabel(gizmoTypeFrame,"Scale","from_blender/gizmo_icon4_color.png","scale-gizmo-button");
            GizmoNoneButton = AddIconButtonWithLabel(gizmoTypeFrame,"None","icons-white/x.png","no-gizmo-button");

            var gizmoSettingsSection = new PanelSection();
            mainExpandDown.Add(gizmoSettingsSection);
            
            GizmoLocalToggle = AddCheckbox(gizmoSettingsSection,"Localized Gizmo","gizmo-local");
            Gizmo2DToggle = AddCheckbox(gizmoSettingsSection, "2D Gizmo Interaction", "gizmo-2d");
            
            var separator1 = new Separator();
            gizmoSettingsSection.Add(separator1);

            // The slider starts at its lower bound: a value of 0.5 within the range 0.5 to 5.
            GizmoSizeSlider = new SliderStandard()
            {
                name = "gizmo-slider-size",
                _label = "Gizmo Size",
                _value = .5f,
                _lowValue = .5f,
                _highValue = 5f,
                _iconAddress = "icons-white/maximize-2.png",
                style = {alignItems = Align.FlexEnd}
            };

            GizmoSizeSlider.PostInit();
            gizmoSettingsSection.Add(GizmoSizeSlider);
        }

        /// <summary>
        /// Creates a labelled icon button and calls PostInit only after its label, icon and name
        /// are set. It then appends the button to the given parent and returns it so the
        /// constructor can store it in a public field.
        /// </summary>
        private static IconButtonWithLabel AddIconButtonWithLabel(VisualElement parent, string label, string iconAddress, string name)
        {
            var childButton = new IconButtonWithLabel()
            {
                LabelText = label,
                IconAddress = iconAddress,
                name = name
            };
            
            childButton.PostInit();
            parent.Add(childButton);
            return childButton;
        }

        /// <summary>
        /// Uses the same order for a checkbox: label and name first, then PostInit, then the parent
        /// adds it.
        /// </summary>
        private static Checkbox AddCheckbox(VisualElement parent, string label, string name)
        {
            var childElement = new Checkbox() { _label = label, name = name};
            childElement.PostInit();
            parent.Add(childElement);
            return childElement;
        }

        /// <summary>
        /// Lets UXML create the panel through its parameterless constructor, so a panel declared in
        /// UXML gets the same generated children as one created in code.
        /// </summary>
        [Preserve]
        public new class UxmlFactory : UxmlFactory<GizmoQuickBarControl, UxmlTraits> { }
        
        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = 
                new UxmlStringAttributeDescription { name = "IconAddress", defaultValue = "" };
            
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
