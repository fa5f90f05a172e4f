/*
 * A dropdown panel element built from a UXML template, whose children are placed inside the
 * template's "panel-content" element. Every constructed panel is recorded in a static list, so the
 * static CloseAllDropdownPanels and the instance CloseOtherDropdownPanels can reach every panel
 * and close the ones that are fully open. The nested UXML factory reads the IconAddress and Label
 * attributes and applies them to the title icon and text.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.Dropdowns
{
    public class DropdownPanel : WelveNixVisualElement
    {
        /// <summary>
        /// The constructor fills this list and nothing in this class removes entries, so every
        /// panel ever built stays listed and is visited by both close methods.
        /// </summary>
        private static readonly List<DropdownPanel> AllInstances = new();
        public static readonly UnityEvent<DropdownPanel> DropdownPanelOpenedEvent = new();
        
        private readonly VisualElement m_Container;
        /// <summary>
        /// Overriding contentContainer sends Add() calls and UXML children into "panel-content";
        /// the template itself goes in through hierarchy.Add so it is not redirected.
        /// </summary>
        public override VisualElement contentContainer => m_Container;
        
        private string _iconAddress = "";
        private string _label = "";

        public DropdownPanel() {
            AllInstances.Add(this);
            
            var template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/Dropdowns/dropdown-panel.uxml");
            // Instantiate returns a TemplateContainer, and its first child is added directly so
            // there is no extra wrapper; First throws if the template has no root element.
            var ve = template.Instantiate().Children().First();
            hierarchy.Add(ve);

            m_Container = ve.Q<VisualElement>("panel-content");
        }
        
        public void SetImage(string address)
        {
            // The loaded texture becomes the background of the "panel-title-icon" element, so the
            // icon is drawn as a style image, not as a child element.
            var videoElement = this.Q<VisualElement>("panel-title-icon");
            var newBackgroundImage = MelveNexLoader.Addressable<Texture2D>(address);
            videoElement.style.backgroundImage = newBackgroundImage;
        }

        public void SetLabel(string text)
        {
            this.Q<Label>("panel-title-text").text = text;
        }
        
        public static void CloseAllDropdownPanels()
        {
            foreach (var instance in AllInstances)
            {
                // Panels that are closed or mid-transition are skipped, so Close is only called on
                // panels that are fully open.
                if (!instance.IsClosed && !instance.Transitioning) Close(instance);
            }
        }
        
        public void CloseOtherDropdownPanels()
        {
            foreach (var instance in AllInstances)
            {
                // Same rule as CloseAllDropdownPanels, except that the calling panel is left as it
                // is.
                if (instance != this && !instance.IsClosed && !instance.Transitioning) Close(instance);
            }
        }

        #region UXML Factory
        [Preserve]
        public class UxmlFactory : UxmlFactory<DropdownPanel, UxmlTraits> {}

        [Preserve]
        public class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription {name = "IconAddress", defaultValue = ""};
            private readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription {name = "Label", defaultValue = ""};

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                
                var ctrl = (DropdownPanel)ve;
               
                ctrl._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                ctrl._label = labelText.GetValueFromBag(bag, cc);
                
                // An empty IconAddress leaves the template's icon untouched, while the label is
                // set every time, even to the empty default.
                if (!string.IsNullOrEmpty(ctrl._iconAddress))
                    ctrl.SetImage(ctrl._iconAddress);
                
                ctrl.SetLabel(ctrl._label);
            }
        }
        #endregion
    }
}
