/*
 * A window-style panel built from a UXML template, whose children are placed in the template's
 * "window-content" element. Its UXML factory stores the IconAddress and Label attributes in
 * read-only public properties, then applies them to the title icon and title text.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Dropdowns
{
    public class WindowsPanel : VisualElement
    {
        private VisualElement m_Container;
        public override VisualElement contentContainer => m_Container;

        public string IconAddress { get; private set; } = "";
        public string Label { get; private set; } = "";

        public WindowsPanel() {
            var template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Windows/window-panel.uxml");
            // Unlike DropdownPanel, the whole TemplateContainer is added, so the template's root
            // sits one level deeper under this element.
            var ve = template.Instantiate();
            hierarchy.Add(ve);

            m_Container = ve.Q<VisualElement>("window-content");
        }
        
        public void SetImage(string address)
        {
            // The template must contain "panel-title-icon"; the texture loaded from the address
            // replaces that element's background image.
            var videoElement = this.Q<VisualElement>("panel-title-icon");
            var newBackgroundImage = MelveNexLoader.Addressable<Texture2D>(address);
            videoElement.style.backgroundImage = newBackgroundImage;
        }

        public void SetLabel(string text)
        {
            // The title element here is "title-text", not DropdownPanel's "panel-title-text", so
            // each panel depends on its own template's names.
            this.Q<Label>("title-text").text = text;
        }

        #region UXML Factory
        [Preserve]
        public class UxmlFactory : UxmlFactory<WindowsPanel, UxmlTraits> {}

        [Preserve]
        public class UxmlTraits : VisualElement.UxmlTraits
        {
            readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription {name = "IconAddress", defaultValue = ""};
            readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription {name = "Label", defaultValue = ""};

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                
                var ctrl = (WindowsPanel)ve;
                ctrl.IconAddress = iconAddress.GetValueFromBag(bag, cc);
                ctrl.Label = labelText.GetValueFromBag(bag, cc);
                
                // An empty address skips loading an image, but SetLabel still runs, so an omitted
                // Label attribute clears the title to an empty string.
                if (!string.IsNullOrEmpty(ctrl.IconAddress))
                    ctrl.SetImage(ctrl.IconAddress);
                
                ctrl.SetLabel(ctrl.Label);
            }
        }
        #endregion
    }
}
