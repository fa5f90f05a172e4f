/*
 * Builds a collapsible list row. A header list element and a lower panel sit inside an expansion
 * panel, and each pointer release on the header folds the lower panel open or shut while the
 * chevron points up or down. Children given to the element land in the header's content container.
 * Any that are themselves WelveNix containers are then moved into the lower panel, either on
 * attach to a panel or through Attach. UXML creation runs the traits' Init, which copies the
 * header attributes and the open flag and then calls PostInit to set the starting state.
 */
namespace WelveNia.Container.Advanced
{
    using MelveNex.Core.GUI.WelveNia;
    using MelveNex.Core.Data.GUI;
    using MelveNex.Core.PrimalAppState;
    using MelveNex.Core.PrimalRoutines;
    using System.Linq;
    using UnityEngine.UIElements;
    using ExpansionPanel;
    using Lists;
    using Preservation = UnityEngine.Scripting.PreserveAttribute;

    public class ExpandDown : WelveNixVisualElementContainer
    {
        readonly ExpansionPanel _expansionPanel;
        public readonly ListElement4 ListElement;
        public readonly ExpansionPanelLower _expansionPanelLower;
        /// <summary>
        /// Starting state read from the is-open UXML attribute. Only PostInit reads it, so it must
        /// be set before PostInit runs.
        /// </summary>
        bool _isOpen;

        ScrollView _scrollView;
        readonly WelveNixVisualElement transitionPanel;

        /// <summary>
        /// Points at the header list element's content container, so children added in UXML or
        /// through Attach go there first. The element's own hierarchy holds only the expansion
        /// panel.
        /// </summary>
        public override VisualElement contentContainer { get; }
        /// <summary>
        /// An expansion panel of list element.
        /// </summary>
        public ExpandDown()
        {
            // The panel's own toggle is hidden. Opening and closing is driven by the pointer-up
            // handler registered on the header below.
            _expansionPanel = new ExpansionPanel() { name = "expansion-panel", ShowToggle = false };
            _expansionPanel.PostInit();

            ListElement = new ListElement4() { LinkedVisualElement = "expand-down-panel-lower", name = "expand-down-list-element" };
            _expansionPanelLower = new ExpansionPanelLower() { name = "expand-down-panel-lower" };

            // The lower panel starts with the fold-close class, and PostInit later settles its
            // real open or closed state.
            _expansionPanelLower.AddToClassList("transition-panel");
            _expansionPanelLower.AddToClassList("transition-trigger");
            _expansionPanelLower.AddToClassList("fold-close");

            _expansionPanel.Add(ListElement);
            _expansionPanel.Add(_expansionPanelLower);
            hierarchy.Add(_expansionPanel);

            contentContainer = ListElement.contentContainer;
            transitionPanel = _expansionPanelLower;
            transitionPanel.ControlHideMode = MelveNex.Core.Data.UIControlsHideType.FlexHide;
            // The move is deferred to attach time so that children added while the UXML was cloned
            // are moved as well.
            RegisterCallback<AttachToPanelEvent>(_ => { _moveChildrenToRightContainer(); });
            // Each pointer release on the header flips the lower panel between open and closed.
            ListElement.RegisterCallback<PointerUpEvent>(_ =>
            {
                SwitchExpansionPanelTransition(transitionPanel, ListElement);
            });
            ListElement.SetChevronDirectionImage(Lists.ChevronDirection.Down);
        }

        /// <summary>
        /// Adds the element to the header's content container and at once re-runs the move. A
        /// WelveNix container passed here therefore ends up in the lower panel, while any other
        /// element stays in the header.
        /// </summary>
        public void Attach(VisualElement element)
        {
            contentContainer.Add(element);
            _moveChildrenToRightContainer();
        }

        void _moveChildrenToRightContainer()
        {
            // ToList takes a snapshot first, because adding a child to the lower panel removes it
            // from its old parent and would otherwise change the collection being enumerated.
            // Elements that are not WelveNix containers are left where they are.
            ListElement.contentContainer.Children().OfType<WelveNixVisualElementContainer>().ToList().ForEach(
                container => _expansionPanelLower.contentContainer.Add(container));
        }

        public void PostInit()
        {
            // Appends the host's name: a host named settings gives the lower panel the name
            // expand-down-panel-lower of settings.
            transitionPanel.name += " of " + name;
            ListElement.PostInit();

            // With is-open set, the same switch used by clicks runs once, so the panel and the
            // chevron change together as they would on a click.
            if (_isOpen)
            {
                SwitchExpansionPanelTransition(transitionPanel, ListElement);
                return;
            }

            // Otherwise the panel is shut at once, without a transition, and the chevron is reset
            // to down.
            WelveNixVisualElement.CloseWithoutTransition(transitionPanel);
            ListElement.SetChevronDirectionImage(Lists.ChevronDirection.Down);
        }

        /// <summary>
        /// Works only on its arguments. An Inactive tree state counts as shut, so the chevron turns
        /// up before OpenOrClose is called; any other state turns it down.
        /// </summary>
        static void SwitchExpansionPanelTransition(WelveNixVisualElement expansionPanelLower, Lists.ListElement4 listElement4)
        {
            var toOpen = expansionPanelLower.CurrentVisualElementTree 
                         == VisualElementTree.Inactive;
            listElement4.SetChevronDirectionImage(toOpen ? Lists.ChevronDirection.Up 
                : Lists.ChevronDirection.Down);
            WelveNixVisualElement.OpenOrClose(expansionPanelLower);
        }
        #region MVVM

        /// <summary>
        /// Zero-args constructor, required for UXML use.
        /// </summary>
        [Preservation]
        public new class UxmlFactory : UxmlFactory<ExpandDown, UxmlTraits> { }

        [Preservation]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            readonly UxmlBoolAttributeDescription _isOpen = new() { name = "is-open", defaultValue = false };

            #region UXML Attributes

            readonly UxmlStringAttributeDescription _iconAddress = new() { name = "IconAddress", defaultValue = "" };
            readonly UxmlStringAttributeDescription _labelText1 = new() { name = "Label1", defaultValue = "" };
            readonly UxmlStringAttributeDescription _labelText2 = new() { name = "Label2", defaultValue = "" };
            readonly UxmlStringAttributeDescription _labelText3 = new() { name = "label-meta1", defaultValue = "" };
            readonly UxmlStringAttributeDescription _labelText4 = new() { name = "label-meta2", defaultValue = "" };
            readonly UxmlIntAttributeDescription   _indentLevel = new() { name = "indent-level", defaultValue = 0};

            readonly UxmlStringAttributeDescription _iconAddressPanel = new() { name = "icon-address-panel", defaultValue = "" };
            readonly UxmlStringAttributeDescription _labelText = new() { name = "label-panel", defaultValue = "" };

            readonly UxmlStringAttributeDescription _targetBreadcrumbName = new() { name = "target-notebook-name", defaultValue = "" };
            readonly UxmlBoolAttributeDescription _isBreadcrumb = new() { name = "is-breadcrumb", defaultValue = false };
            #endregion UXML Attributes

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                var expansionLedger = ve as ExpandDown;
                base.Init(ve, bag, cc);
                GrabWelveNixValuesFromUxml(expansionLedger, bag, cc);

                // The open flag is stored before PostInit below, which reads it to pick the start
                // state.
                expansionLedger._isOpen = _isOpen.GetValueFromBag(bag, cc);
                
                // Only the header's icon, label and indent attributes are applied here. They go
                // into the list element's fields before its PostInit runs inside the host's
                // PostInit.
                expansionLedger.ListElement._iconAddress = _iconAddress.GetValueFromBag(bag, cc);
                expansionLedger.ListElement._label1Text = _labelText1.GetValueFromBag(bag, cc);
                expansionLedger.ListElement._label2Text = _labelText2.GetValueFromBag(bag, cc);
                expansionLedger.ListElement._labelMeta1Text = _labelText3.GetValueFromBag(bag, cc);
                expansionLedger.ListElement._labelMeta2Text = _labelText4.GetValueFromBag(bag, cc);
                expansionLedger.ListElement.IndentLevel = _indentLevel.GetValueFromBag(bag, cc);
                expansionLedger.PostInit();
                
            }
        }
        #endregion
    }
}
