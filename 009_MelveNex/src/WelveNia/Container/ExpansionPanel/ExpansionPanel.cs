/*
 * A collapsible panel built from a UXML template, with a toggle that shows the open state and a
 * content area named "expansion-panel-container". When an ExpansionPanelTop or ExpansionPanelLower
 * is attached with this panel as its direct parent, it registers itself. A pointer-up on the
 * registered top then sets the toggle and passes the registered lower to OpenOrClose. The UXML
 * factory sets Value and ShowToggle from attributes and then calls PostInit, which hides the
 * toggle if asked and shows or hides the lower part to match Value.
 */
using System;
using System.Linq;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.Container.ExpansionPanel
{
    public class ExpansionPanel : WelveNixVisualElementContainer
    {
        /// <summary>
        /// Read only by PostInit; the factory sets it from "showToggle" (default true) before
        /// PostInit runs.
        /// </summary>
        internal bool ShowToggle;
        bool m_Value;
        public readonly Toggle ExpansionPanelToggle;
        ExpansionPanelLower _expansionPanelLower;
        ExpansionPanelTop _expansionPanelTop;
        
        /// <summary>
        /// The setter writes the toggle with notification, so a ChangeEvent can fire, unlike the
        /// SetValueWithoutNotify calls in FlipExpansionLower.
        /// </summary>
        internal bool Value
        {
            get => m_Value;
            set
            {
                m_Value = value;
                ExpansionPanelToggle.value = value;
            }
        }

        /// <summary>
        /// Reads the toggle rather than m_Value, so it also reflects changes made by
        /// FlipExpansionLower, which never updates m_Value.
        /// </summary>
        public bool IsExpanded => ExpansionPanelToggle.value;

        public override VisualElement contentContainer { get; }

        /// <summary>
        /// Shared by all instances, so the template asset is loaded by the first constructor only.
        /// </summary>
        static VisualTreeAsset _template;
        public ExpansionPanel() {
            if (_template == null) {
                _template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/ExpansionPanels/expansion-panel.uxml");
            }
            var ve = _template.Instantiate().Children().First();
            // The panel root does not stretch to fill spare space, but it may shrink when space is
            // short.
            ve.style.flexGrow = 0;
            ve.style.flexShrink = 1;
            hierarchy.Add(ve);

            contentContainer = ve.Q<VisualElement>("expansion-panel-container");
            contentContainer = ve.Q<VisualElement>("expansion-panel-container");
            ExpansionPanelToggle = ve.Q<Toggle>("expansion-panel-toggle");
            ExpansionPanelToggle.value = false;
            // Toggle button area should not be blocked off if blocks are attached, so pass events
            GUIUtilFunctions.SetPickingModeToAllChildren(ExpansionPanelToggle.parent, PickingMode.Ignore);
            // This may find nothing at construction; the field is filled later by
            // RegisterOpenCloseCallback or by PostInit's lookup.
            _expansionPanelLower = this.Q<ExpansionPanelLower>();
        }

        internal void RegisterExpansionPanelTop(ExpansionPanelTop expansionPanelTop)
        {
            _expansionPanelTop = expansionPanelTop;
            // The handler reads _expansionPanelLower when the event fires, so it uses whichever
            // lower is registered by then, and does nothing while that is null.
            _expansionPanelTop.RegisterCallback<PointerUpEvent>(
                _ =>
                {
                    FlipExpansionLower(_expansionPanelLower);
                });
        }

        /// <summary>
        /// Only the first ExpansionPanelLower to register will work, since we're using a
        /// View-Model that only supports one view.
        /// Because we can only have one panel -BUT- can have
        /// many 'instances' of ExpansionPanels inside it. Js To 'hide' this fact
        /// from the developer, we just prevent any other ExpansionPanelLower's from registering.
        /// </summary>
        private bool _openCloseAlreadyRegistered = false;
        internal void RegisterOpenCloseCallback(ExpansionPanelLower expansionPanelLower)
        {
            if (_openCloseAlreadyRegistered) return;
            // The flag is per panel, so each ExpansionPanel accepts one lower; later lowers
            // attached to the same panel are ignored, not swapped in.
            _openCloseAlreadyRegistered = true;
            
            _expansionPanelLower = expansionPanelLower;
            // These classes put the lower into a folded-closed transition setup, and
            // CloseWithoutTransition then closes it at once, so a newly registered lower starts
            // closed without animating.
            _expansionPanelLower.AddToClassList("transition-panel");
            _expansionPanelLower.AddToClassList("transition-trigger");
            _expansionPanelLower.AddToClassList("fold-close");
            
            ExpansionPanelLower.CloseWithoutTransition(_expansionPanelLower, true);
        }

        void FlipExpansionLower(ExpansionPanelLower expansionPanelLower)
        {
            if (expansionPanelLower == null) return;
            
            // Active is treated as open: the toggle is set to false before OpenOrClose, and
            // Inactive sets it to true. SetValueWithoutNotify avoids a ChangeEvent, and Unknown
            // throws.
            switch (expansionPanelLower.CurrentVisualElementTree)
            {
                case VisualElementTree.Active:
                    ExpansionPanelToggle.SetValueWithoutNotify(false);
                    break;
                case VisualElementTree.Inactive:
                    ExpansionPanelToggle.SetValueWithoutNotify(true); break;
                case VisualElementTree.Unknown:
                default:
                    throw new ArgumentOutOfRangeException();
            }
            OpenOrClose(expansionPanelLower);
        }

        /// <summary>
        /// Called by UxmlTraits.Init once Value and ShowToggle are set; both must be assigned
        /// before this runs.
        /// </summary>
        internal void PostInit()
        {
            // ExpansionPanelLower can be null here -- due to UXML serialization order being random.
            void ShowHideExpansionPanelLower(bool newValue)
            {
                if (_expansionPanelLower==null)
                    _expansionPanelLower = this.Q<ExpansionPanelLower>();
                
                if (_expansionPanelLower == null) return;
                _expansionPanelLower.style.display = newValue ? DisplayStyle.Flex : DisplayStyle.None;
            }

            if (!ShowToggle)
            {
                ExpansionPanelToggle.style.display = DisplayStyle.None;
            }
            
            // With the default Open=false the lower gets DisplayStyle.None, and with true it gets
            // Flex; if no lower can be found yet, nothing changes.
            ShowHideExpansionPanelLower(Value);
        }
        
        #region UXML Factory
    
        
        [Preserve]
        public class UxmlFactory : UxmlFactory<ExpansionPanel, UxmlTraits> {}

        [Preserve]
        public class UxmlTraits : WelveNixUxmlTraits
        {
            readonly UxmlBoolAttributeDescription m_Open = new UxmlBoolAttributeDescription {name = "Open", defaultValue = false};
            readonly UxmlBoolAttributeDescription showToggle = new UxmlBoolAttributeDescription {name = "showToggle", defaultValue = true};
        
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                var ctrl = (ExpansionPanel)ve;

                base.Init(ve, bag, cc);
                GrabWelveNixValuesFromUxml(ctrl, bag, cc);
                
                // Must come before PostInit, which reads Value through the local
                // ShowHideExpansionPanelLower; the setter also pushes the value into the toggle.
                ctrl.Value = m_Open.GetValueFromBag(bag, cc);
                ctrl.ShowToggle = showToggle.GetValueFromBag(bag, cc);
                ctrl
                    .PostInit()
                    ;
     
            }
        }
        #endregion
    }
}
