/*
 * Builds one surface point row from a UXML template cached in a static field shared by all rows.
 * It keeps the row's left border and icon tinted with the owning structural element's colour by
 * reading that colour again every 200 ms. StructuralElementControl creates these rows through its
 * list's makeItem and sets their titles with SetTitle when it binds each item.
 */
using System.Linq;
using MelveNex.Core.Data.GeoModeling;
using WelveNia.Container.Advanced;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace WelveNia.Advanced
{
    public class SurfacePointsControl : WelveNixVisualElement
    {
        public ExpandDown ExpandDown;
        private StructuralElement _boundStructuralElement;

        private static VisualTreeAsset _template;

        public SurfacePointsControl(StructuralElement structuralElement)
        {
            var templateAddress = "GeomodelingUXML/surface-points-element.uxml";
            _template ??= MelveNexLoader.Addressable<VisualTreeAsset>(templateAddress);
            // Adds only the first child of the instantiated tree; First throws
            // InvalidOperationException if the template is empty.
            var elementFromUxml = _template.Instantiate().Children().First();
            hierarchy.Add(elementFromUxml);
            ExpandDown = this.Q<ExpandDown>();
            ExpandDown.ListElement.style.minWidth = 0;
            ExpandDown.ListElement.AddToClassList("dp08-solid");
            ExpandDown._expansionPanelLower.AddToClassList("dp04-solid");
            ExpandDown.PostInit();
            _boundStructuralElement = structuralElement;
            // Because the colour is polled, not subscribed to, a change shows within about 200 ms;
            // the closure reads the field on every run.
            schedule.Execute(() =>
            {
                style.borderLeftColor = _boundStructuralElement.Color;
                ExpandDown.ListElement.Icon.style.unityBackgroundImageTintColor = _boundStructuralElement.Color;
            }).Every(200);
        }

        public void SetTitle(string title)
        {
            // The label text takes effect only once SetLabels runs.
            ExpandDown.ListElement._label1Text = title;
            ExpandDown.ListElement.SetLabels();
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ExplorerGroupControl, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new()
                { name = "IconAddress", defaultValue = "" };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }
    }
}
