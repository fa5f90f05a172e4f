/*
 * The header row of an expansion panel, built from a template that holds a title icon, title text,
 * title buttons, a more-options button and a left and a right function area. One of the two areas
 * becomes the content container for children. When attached with an ExpansionPanel as its direct
 * parent, it registers itself so that a pointer-up on it folds or unfolds the panel. The UXML
 * factory applies the icon and label, picks the side, and hides parts for list items or when more
 * options are turned off.
 */
using System;
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.ExpansionPanel
{
    public class ExpansionPanelTop : WelveNixVisualElementContainer
    {
        bool _mValue;
        public string IconAddress="";
        public string Label="";
        VisualElement m_Container;
        static VisualTreeAsset _template;
        public readonly Label TitleText;
        public readonly VisualElement TitleIcon;
        public readonly VisualElement TitleAndButtons;
        public IconButtonWithLabel MoreOptionsButton;
        

        public bool Value
        {
            get => _mValue;
            set => _mValue = value;
        }
        public override VisualElement contentContainer { get => m_Container; }
        public ExpansionPanelTop() {
            if (_template == null) {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/ExpansionPanels/expansion-panel-top.uxml");
            }
            var ve = _template.Instantiate().Children().First();
            hierarchy.Add(ve);

            // The right area holds children until SetContainerDirection picks a side; the factory
            // always calls it, with Right as the default.
            m_Container = ve.Q<VisualElement>("specific-functions-area-right");
            TitleIcon = ve.Q<VisualElement>("title-icon");
            TitleText = ve.Q<Label>("title-text");
            TitleAndButtons = ve.Q<VisualElement>("title-buttons");

            MoreOptionsButton = ve.Q<IconButtonWithLabel>("more-options-button");

            // A static lambda receives this element as its extra argument, so nothing is captured;
            // registration happens only when the direct parent is an ExpansionPanel.
            RegisterCallback<AttachToPanelEvent, ExpansionPanelTop>(static (evt, expansionPanelLower) => {
                if (evt.currentTarget is VisualElement { parent: ExpansionPanel expansionPanel }) {
                    expansionPanel.RegisterExpansionPanelTop(expansionPanelLower);
                }
            }, this);
        }

        /// <summary>
        /// Left sends children to the left area and hides the right one; Right does the opposite.
        /// The hidden area stays in the tree with display None, and any enum value other than Left
        /// or Right throws.
        /// </summary>
        internal void SetContainerDirection(ContainerDirection direction)
        {
            // BlockControl looks up an element with this left-area name under its ExpansionPanel
            // and keeps it as its quick-buttons container.
            var left = this.Q<VisualElement>("specific-functions-area-left");
            var right = this.Q<VisualElement>("specific-functions-area-right");
            switch (direction) {
                case ContainerDirection.Left:
                    m_Container = left;
                    right.style.display = DisplayStyle.None;
                    break;
                case ContainerDirection.Right:
                    m_Container = right;
                    left.style.display = DisplayStyle.None;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(direction), direction, null);
            }
        }
        
        public void SetImage(string address)
        {
            try {
                // The literal "None" hides the icon instead of loading anything; empty addresses
                // are filtered out by the factory before they reach this method.
                if (string.Equals(address,"None")) {
                    TitleIcon.style.display = DisplayStyle.None;
                    return;
                }
                
                var t =  MelveNexLoader.Addressable<Texture2D>(address);
                TitleIcon.style.backgroundImage = t;
            }
            catch (InvalidKeyException e) {
                Debug.LogWarning(e);
            }
        }

        void SetLabel(string text)
        {
            this.Q<Label>("title-text").text = text;
        }
        
        #region UXML Factory
        [Preserve]
        public class UxmlFactory : UxmlFactory<ExpansionPanelTop, UxmlTraits> {}

        [Preserve]
        public class UxmlTraits : WelveNixUxmlTraits
        {
            readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription {name = "IconAddress", defaultValue = ""};
            readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription {name = "Label", defaultValue = ""};
            readonly UxmlBoolAttributeDescription isListItem = new UxmlBoolAttributeDescription {name = "is-list-item", defaultValue = false};
            readonly UxmlBoolAttributeDescription moreOptions = new UxmlBoolAttributeDescription {name = "more-options", defaultValue = false};
            readonly UxmlEnumAttributeDescription<ContainerDirection> side = new UxmlEnumAttributeDescription<ContainerDirection> {name = "container-direction", defaultValue = ContainerDirection.Right};
        

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var ctrl = (ExpansionPanelTop)ve;
                GrabWelveNixValuesFromUxml(ctrl, bag, cc);

                ctrl.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                ctrl.Label = labelText.GetValueFromBag(bag, cc);
                if (!string.IsNullOrEmpty(ctrl.IconAddress))
                    ctrl.SetImage(ctrl.IconAddress);

                ctrl.SetLabel(ctrl.Label);
                // Runs after the icon and label are set; the default "container-direction" is
                // Right, so the left area is hidden unless Left is given.
                ctrl.SetContainerDirection(side.GetValueFromBag(bag, cc));

                // List items hide the toggle area, and also hide the icon when no address was
                // given; a given address was already applied above.
                if (isListItem.GetValueFromBag(bag, cc))
                {
                    if (string.IsNullOrEmpty(ctrl.IconAddress))
                        ctrl.TitleIcon.style.display = DisplayStyle.None;
                    
                    ctrl.Q<VisualElement>("toggle-area").style.display = DisplayStyle.None;
                }
                
                // "more-options" defaults to false, so the button is hidden unless the attribute
                // is set to true.
                if (!moreOptions.GetValueFromBag(bag, cc))
                   ctrl.MoreOptionsButton.style.display = DisplayStyle.None;
            }
        }
        #endregion
    }
}
