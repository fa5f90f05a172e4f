/*
 * Provides a titled panel built from a UXML template whose children are added to its panel-content
 * element. UxmlTraits.Init reads the icon address and label from UXML, and PostInit then keeps the
 * top bar, icon and title text according to which of the two were given.
 */
using System.Linq;
using MelveNex.Core;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container
{
    public class SimplePanel : WelveNixVisualElementContainer
    {
        private readonly VisualElement SectionTop;
        public readonly VisualElement TitleIcon;

        /// <summary>
        /// Set in the constructor to panel-content; the template itself is attached with
        /// hierarchy.Add, so it is not routed into this container.
        /// </summary>
        public override VisualElement contentContainer { get; }
        private string _iconAddress = "";
        public string Label = "";

        public SimplePanel()
        {
            var template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/simple-panel.uxml");
            var instantiatedTemplate = template.Instantiate().Children().First();
            hierarchy.Add(instantiatedTemplate);
            contentContainer = instantiatedTemplate.Q<VisualElement>("panel-content");
            SectionTop = instantiatedTemplate.Q<VisualElement>("panel-top");
            TitleIcon = instantiatedTemplate.Q<VisualElement>("panel-title-icon");
        }

        /// <summary>
        /// Same layout choice as SectionLarge: label only removes the icon, neither removes the top
        /// bar, icon only sets the image, and both set image and text.
        /// </summary>
        protected internal void PostInit()
        {
            var hasImage = !string.IsNullOrEmpty(_iconAddress);
            var hasLabel = !string.IsNullOrEmpty(Label);
            if (!hasImage && hasLabel)
            {
                TitleIcon.RemoveFromHierarchy();
                SetLabel(Label);
            }
            else if (!hasImage)
            {
                // No Title text so we need to remove the WelveNix Top
                SectionTop.RemoveFromHierarchy();
            }
            else if (!hasLabel)
            {
                SetImage(_iconAddress);
            }
            else
            {
                SetImage(_iconAddress);
                SetLabel(Label);
            }
        }

        /// <summary>
        /// The icon is looked up by name at each call, so this only works while panel-title-icon is
        /// still in the panel; PostInit removes it for panels that have a label but no icon.
        /// </summary>
        public void SetImage(string address)
        {
            var icon = this.Q<VisualElement>("panel-title-icon");
            var iconImage = MelveNexLoader.Addressable<Texture2D>(address);
            icon.style.backgroundImage = iconImage;
        }

        private void SetLabel(string text)
        {
            var titleLabel = this.Q<Label>("panel-title-text");
            titleLabel.text = text;
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<SimplePanel, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress =
                new() { name = "IconAddress", defaultValue = "" };

            private readonly UxmlStringAttributeDescription labelText = new() { name = "Label", defaultValue = "" };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var parent = ve as SimplePanel;
                // Shared welvenix values are read first; PostInit runs last, after both title
                // values are set.
                GrabWelveNixValuesFromUxml(parent, bag, cc);
                parent._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                parent.Label = labelText.GetValueFromBag(bag, cc);

                if (parent != null)
                    parent.PostInit();
            }
        }
    }
}
