/*
 * Builds a list row whose children are shown on a separate large section page instead of folding
 * below it. A header list element and a hidden section sit inside an expansion panel. The section
 * is the content container, so every child added through UXML goes into it. UXML creation runs the
 * traits' Init, which fills the header and section attributes. The private PostInit then sets the
 * section open or closed and makes a pointer release anywhere on the element select the section's
 * page.
 */
namespace WelveNia.Container.Advanced
{
    using ExpansionPanel;
    using Lists;
    using MelveNex.Core.GUI.WelveNia;
    using MelveNex.Core.PrimalAppState;
    using UnityEngine.UIElements;
    using Preservation = UnityEngine.Scripting.PreserveAttribute;
    
    public class ExpandRight : WelveNixVisualElementContainer
    {
        readonly ExpansionPanel _expansionPanel;
        readonly ListElement4 _listElement;
        public readonly SectionLarge _sectionLarge;
        ScrollView _scrollView;
        /// <summary>
        /// Read from is-open in Init and used once by PostInit.
        /// </summary>
        bool _isOpen;

        /// <summary>
        /// Set to the section, so Add places children on the right-hand page rather than in the
        /// header.
        /// </summary>
        public override VisualElement contentContainer { get; }

        /// <summary>
        /// An expansion panel of list element. Children are placed in a page at the right.
        /// </summary>
        public ExpandRight()
        {
            _expansionPanel = new ExpansionPanel() { ShowToggle = false };
            _expansionPanel.PostInit();
            // The link is by name: the section created next carries the name
            // expand-right-section-large.
            _listElement = new ListElement4() {LinkedVisualElement = "expand-right-section-large"};
            // Display starts as none, so the section is hidden from construction until PostInit
            // settles its state.
            _sectionLarge = new SectionLarge() {name = "expand-right-section-large",
                style = { display = DisplayStyle.None } };
          
            _expansionPanel.Add(_listElement);
            _expansionPanel.Add(_sectionLarge);
            hierarchy.Add(_expansionPanel);
            contentContainer = _sectionLarge;
            // The chevron points right here, and this class never changes it.
            _listElement.SetChevronDirectionImage(Lists.ChevronDirection.Right);
        }

        /// <summary>
        /// Called only from the traits' Init, after all attributes have been copied in, so the
        /// child PostInit calls see the values from UXML.
        /// </summary>
        void PostInit()
        {
            _listElement.PostInit();
            _sectionLarge.PostInit();
            _expansionPanel.PostInit();
            // An open section is shown through Open with 0 as the second argument; a closed one is
            // shut without a transition.
            if (_isOpen) WelveNixVisualElement.Open(_sectionLarge, 0);
            else WelveNixVisualElement.CloseWithoutTransition(_sectionLarge);
            // The handler sits on the host itself. Pointer events bubble up from children, so a
            // release on the header or inside the section both select the section's page.
            RegisterCallback<PointerUpEvent>( _ =>
            {
                _sectionLarge.SelectThisPage();
            } );
        }

        /// <summary>
        /// Public route to the same page selection that a click triggers.
        /// </summary>
        public void SelectThisPage()
        {
            _sectionLarge.SelectThisPage();
        }
        #region MVVM

        /// <summary>
        /// Zero-args constructor, required for UXML use.
        /// </summary>
        [Preservation]
        public new class UxmlFactory : UxmlFactory<ExpandRight, UxmlTraits> { }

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
                var expansionLedger = ve as ExpandRight;
                base.Init(ve, bag, cc);
                GrabWelveNixValuesFromUxml(expansionLedger, bag, cc);
                expansionLedger._isOpen = _isOpen.GetValueFromBag(bag, cc);
                expansionLedger._listElement._iconAddress = _iconAddress.GetValueFromBag(bag, cc);
                expansionLedger._listElement._label1Text = _labelText1.GetValueFromBag(bag, cc);
                expansionLedger._listElement._label2Text = _labelText2.GetValueFromBag(bag, cc);
                expansionLedger._listElement._labelMeta1Text = _labelText3.GetValueFromBag(bag, cc);
                expansionLedger._listElement._labelMeta2Text = _labelText4.GetValueFromBag(bag, cc);
                expansionLedger._listElement.IndentLevel = _indentLevel.GetValueFromBag(bag, cc);
                // Panel attributes go to the section: its icon, its label, whether it acts as a
                // breadcrumb, and the target-notebook-name value for
                // TargetSectionLargeForBreadcrumbName.
                expansionLedger._sectionLarge.IconAddress = _iconAddressPanel.GetValueFromBag(bag, cc);
                expansionLedger._sectionLarge.Label = _labelText.GetValueFromBag(bag, cc);
                expansionLedger._sectionLarge.ActiveBreadcrumb = _isBreadcrumb.GetValueFromBag(bag, cc);
                expansionLedger._sectionLarge.TargetSectionLargeForBreadcrumbName =
                    _targetBreadcrumbName.GetValueFromBag(bag, cc);
                // Runs last so that PostInit sees is-open and every copied attribute.
                expansionLedger.PostInit();
            }
        }
        #endregion
    }
}
