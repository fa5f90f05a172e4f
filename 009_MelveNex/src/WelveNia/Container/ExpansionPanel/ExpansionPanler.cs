/*
 * The collapsible lower part of an expansion panel, built from a template whose "content" element
 * receives its children. When attached with an ExpansionPanel as its direct parent, it registers
 * with that panel. The panel then adds transition classes to it and closes it without animation,
 * and only the first lower attached to a given panel is accepted.
 */
using System.Linq;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.ExpansionPanel
{
    public class ExpansionPanelTip
    {
    }
    
    public class ExpansionPanelLower : WelveNixVisualElementContainer
    {
        public override VisualElement contentContainer { get; }
        static VisualTreeAsset _template;
        internal readonly WelveNixVisualElement transitionPanel;

        public ExpansionPanelLower() {
            if (_template == null) {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/ExpansionPanels/expansion-panel-lower.uxml");
            }

            var ve = _template.Instantiate().Children().First();
            hierarchy.Add(ve);

            // Children added through Add() or UXML go into "content", not into the template root.
            contentContainer = ve.Q<VisualElement>("content");

            // A static lambda receives this element as its extra argument; the registration call
            // returns at once for every lower after the panel's first, so later attach events have
            // no effect.
            RegisterCallback<AttachToPanelEvent, ExpansionPanelLower>(static (evt, expansionPanelLower) => {
                if (evt.currentTarget is VisualElement {parent: ExpansionPanel expansionPanel} ) {
                    expansionPanel.RegisterOpenCloseCallback(expansionPanelLower);
                }
            }, this);
        }
        
        #region UXML Factory
    
        
        [Preserve]
        public class UxmlFactory : UxmlFactory<ExpansionPanelLower, UxmlTraits> {}

        [Preserve]
        public class UxmlTraits : WelveNixUxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var ctrl = (ExpansionPanelLower)ve;
                GrabWelveNixValuesFromUxml(ctrl, bag, cc);
            }
        }
        #endregion
    }
}
