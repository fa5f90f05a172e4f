/*
 * Loads one shared UXML template, takes its first child as this control's content, and restyles
 * the expandable header and lower panel before post-initialising it. The bound structural element
 * is kept so a 200-millisecond repeating task can follow its colour. SetTitle changes the header
 * label later.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Advanced;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using System.Linq;

namespace WelveNia.Advanced
{
    /// <summary>
    /// Expandable control for the orientations of a structural element. Its left border and header icon
    /// are periodically tinted with the colour of the bound element.
    /// </summary>
    public class OrientationsControl : WelveNixVisualElement
    {
        public ExpandDown ExpandDown;
        
        /// <summary>
        /// Static, so the template is loaded on the first construction and reused by every later
        /// instance.
        /// </summary>
        private static VisualTreeAsset _template;
        private readonly StructuralElement _boundStructuralElement;

        public OrientationsControl(StructuralElement structuralElement)
        {
            const string href = "GeomodelingUXML/orientations-element.uxml";

            if (_template == null)
            {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>(href);
            }
            // Only the first child of the instantiated tree is kept, dropping the container that
            // Instantiate wraps around it; First throws if the template is empty.
            var contentFromTemplate = _template.Instantiate().Children().First();
            hierarchy.Add(contentFromTemplate);

            ExpandDown = this.Q<ExpandDown>();
            ExpandDown.ListElement.style.minWidth = 0;
            // Class names are added before PostInit runs on the ExpandDown.
            ExpandDown.ListElement.AddToClassList("dp06-solid");
            ExpandDown._expansionPanelLower.AddToClassList("dp04-solid");
            ExpandDown.PostInit();
            _boundStructuralElement = structuralElement;

            schedule.Execute(() =>
            {
                style.borderLeftColor = _boundStructuralElement.Color;
                ExpandDown.ListElement.Icon.style.unityBackgroundImageTintColor = _boundStructuralElement.Color;
            }).Every(200);
        }

        /// <summary>
        /// Sets the label text, then SetLabels refreshes the header with it.
        /// </summary>
        public void SetTitle(string title)
        {
            ExpandDown.ListElement._label1Text = title;
            ExpandDown.ListElement.SetLabels();
        }
        
        [Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerGroupControl, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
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
