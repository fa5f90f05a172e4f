/*
 * Builds a transform editor from a UXML template. The constructor instantiates the template, adds
 * it to this element's hierarchy, and looks up the panels, size slider, reset buttons, position,
 * rotation and scale vector fields and scale-mode buttons by type or name. These are kept in
 * public fields for other code to bind, and the scale fields start at "1". The icon image can be
 * set in code or, when the control is built from UXML, from an IconAddress attribute through the
 * traits.
 */
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container;
using WelveNia.Container.Advanced;
using WelveNia.Container.ExpansionPanel;
using WelveNia.InputControls;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Advanced
{
    /// <summary>
    /// Wrapper to add a scale control with a special icon with focusable area. The focusable area has an attached behavior to lock and unlock scale
    /// that syncs with other scale controls that are in the hierarchy.
    /// </summary>
    public class TransformControl : WelveNixVisualElement
    {
        /// <summary>
        /// Set only from the UXML attribute in the traits; it defaults to an empty string.
        /// </summary>
        public string IconAddress { get; private set; } = "";
        
        public ExpansionPanel _expansionPanel;
        public ExpandDown ExpandDown;
        public readonly Slider sizeSlider; 
        public readonly IconButtonWithLabel rollbackSlider;
        public readonly TextFieldVector3 transformPosition; 
        public readonly TextFieldVector3 transformRotation; 
        public readonly TextFieldVector3 transformScale; 
        public readonly IconButtonWithLabel transformRollback;
        public readonly IconButtonWithLabel modelScaleIconButton;
        public readonly IconButtonWithLabel worldScaleIconButton;
        
        
        internal enum TranformGroup
        {
            Position, Rotation, Scale
        }


        public TransformControl()
        {
            // The template is loaded and instantiated for each instance, so the queries below
            // search only this copy.
            var sizeAndTransform = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/AdvancedControls/transform.uxml").Instantiate();
            hierarchy.Add(sizeAndTransform);
            sizeAndTransform.style.flexGrow = 1;
            sizeAndTransform.style.flexShrink = 0;
            _expansionPanel = sizeAndTransform.Q<ExpansionPanel>();
            ExpandDown = sizeAndTransform.Q<ExpandDown>();
            // Each query returns the first match in the template by name or type, or null if the
            // template has none.
            sizeSlider = sizeAndTransform.Q<Slider>("slider");
            rollbackSlider = sizeAndTransform.Q<IconButtonWithLabel>("slider-reset-button");
            transformPosition = sizeAndTransform.Q<TextFieldVector3>("position");
            transformRotation = sizeAndTransform.Q<TextFieldVector3>("rotation");
            transformScale = sizeAndTransform.Q<TextFieldVector3>("scale");
            transformRollback = sizeAndTransform.Q<IconButtonWithLabel>("rollback");
            modelScaleIconButton = sizeAndTransform.Q<IconButtonWithLabel>("model-scale");
            worldScaleIconButton = sizeAndTransform.Q<IconButtonWithLabel>("world-scale");
            // Each of the scale's X, Y and Z fields starts at the text "1", an identity scale;
            // position and rotation keep whatever the template sets.
            transformScale.XYZFields.ForEach(field => field.value = "1");
        }
        
        /// <summary>
        /// Set the image used for the icon button
        /// </summary>
        public void SetImage(string address)
        {
            // This query searches only this element's own hierarchy, so the icon it changes
            // belongs to this control.
            var iconElement = this.Q<VisualElement>("icon-button-icon");
            // An address the Addressables system does not know throws InvalidKeyException. It is
            // logged as a warning, and the icon keeps its previous image.
            try
            {
                iconElement.style.backgroundImage = MelveNexLoader.Addressable<Texture2D>(address);
            }
            catch (UnityEngine.AddressableAssets.InvalidKeyException e)
            {
                Debug.LogWarning(e);
            }
        }
        
        [Preserve]
        public new class UxmlFactory : UxmlFactory<TransformControl, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress =
                new() { name = "IconAddress", defaultValue = "" };
            
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                // Stores the attribute value, then loads the image only when it is non-empty, so
                // an element declared without the attribute keeps the template's icon.
                var toggle = ve as TransformControl;
                toggle.IconAddress = iconAddress.GetValueFromBag(bag, cc);

                if (!string.IsNullOrEmpty(toggle.IconAddress)) 
                    toggle.SetImage(toggle.IconAddress);
            }
        }
    }
}
