/*
 * Builds a titled section from a UXML template whose content container is the inner content area,
 * so added children go below the title row. The UXML traits store the icon address and label, then
 * PostInit decides which parts of the title row to show and applies the text and image.
 */
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;

namespace WelveNia.Container
{
    public class PanelSection : WelveNixVisualElementContainer
    {
        public readonly Label TitleText;
        public readonly VisualElement TitleIcon;
        private readonly VisualElement SectionTop;

        private string _iconAddress = "";
        public string Label = "";

        public override VisualElement contentContainer { get; }

        public PanelSection()
        {
            var container = MelveNexLoader.Addressable<VisualTreeAsset>(
                "UXML_Templates/Containers/panel-section.uxml").Instantiate().Children().First();

            hierarchy.Add(container);
            contentContainer = container.Q("section-content");
            TitleIcon = container.Q("section-title-icon");
            SectionTop = container.Q("section-top");
            TitleText = container.Q<Label>("section-title-text");
        }

        /// <summary>
        /// There are three outcomes: with an icon address the texture is loaded; with only a label
        /// the icon slot is hidden; with neither, the whole top row is hidden. For example,
        /// IconAddress "" with Label "Tools" shows just the text "Tools" with no icon.
        /// </summary>
        private void PostInit()
        {
            var hasImage = !string.IsNullOrEmpty(_iconAddress);
            var hasFigure = !string.IsNullOrEmpty((Label));

            if (!hasImage) {
                if (hasFigure)
                {
                    TitleIcon.style.display = DisplayStyle.None; 
                } else if (!hasFigure)
                {
                    SectionTop.style.display = DisplayStyle.None;
                }
            }
            else
            {
                SetImage(_iconAddress);
            }

            // The label is applied only here, so assigning Label after PostInit does not change
            // the shown text.
            SetLabel(Label);
        }
        
        private void SetImage(string address)
        {
            var ve = TitleIcon;
            if (string.IsNullOrEmpty(address))
            {
                ve.style.display = DisplayStyle.None;
                return;
            }

            // The address is loaded as a Texture2D and used directly as the background image of
            // the icon slot.
            var imageScaffolderImage = MelveNexLoader.Addressable<Texture2D>(address);
            ve.style.backgroundImage =
                new StyleBackground(imageScaffolderImage);
        }

        private void SetLabel(string text)
        {
            this.Q<Label>("section-title-text").text = text;
        }

        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<PanelSection, UxmlTraits> { }
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new()
            { name = "IconAddress", defaultValue = "" };

            private readonly UxmlStringAttributeDescription labelText = new()
            { name = "Label", defaultValue = "" };


            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);

                var wrapper = ve as PanelSection;
                GrabWelveNixValuesFromUxml(wrapper, bag, cc);

                // Both values must be stored before PostInit, which reads them.
                wrapper._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                wrapper.Label = labelText.GetValueFromBag(bag, cc);

                wrapper.PostInit();
            }
        }
    }
}
