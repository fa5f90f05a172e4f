/*
 * Implements a titled section that can also act as a notebook page: selecting it moves it into the
 * notebook's main page, slides the previously open page out and rebuilds the breadcrumb bar. The
 * constructor builds the visual shell from a template and routes added children into its content
 * area. UxmlTraits.Init fills the fields from UXML and calls PostInit to choose which title parts
 * remain. SelectThisPage calls SearchForRelevantElements while the section is still in its
 * original place, to find the target Notebook and the chain of enclosing sections, then records
 * the original parent so the page can later be put back. The Notebook's LastOpenedPage is the
 * shared state that tells which page to return when another one is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using WelveNia.NavigationalControls.Breadcrumbs;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;
using Label = UnityEngine.UIElements.Label;

namespace WelveNia.Container
{
    public class SectionLarge : WelveNixVisualElementContainer
    {
        //Uxml ElementValues (Initialized in the traits
        internal bool ActiveBreadcrumb = false;
        /// <summary>
        /// Holds the Notebook's element name from the target-notebook-name attribute, despite the
        /// field name; a non-empty value makes the section a page and hides its title text.
        /// </summary>
        internal string TargetSectionLargeForBreadcrumbName = "";
        public string IconAddress = "";
        public string Label = "";

        private readonly Label _titleText;
        private readonly VisualElement _titleIcon;
        private readonly VisualElement _sectionContainer;
        /// <summary>
        /// Parent the section had before SelectThisPage moved it into the notebook's main page;
        /// used to put it back when another page replaces it.
        /// </summary>
        internal VisualElement _previousParent = null;
        /// <summary>
        /// Nearest enclosing SectionLarge, or the notebook's main page, as found by
        /// SearchForRelevantElements; these links form the chain walked to build breadcrumbs.
        /// </summary>
        private SectionLarge _previousSectionLarge;
        private readonly Texture2D _rightChevron;
        private Notebook _targetNotebook = null;
        
        internal bool IsPage => !string.IsNullOrEmpty(TargetSectionLargeForBreadcrumbName);

        private readonly VisualElement _sectionTop;

        /// <summary>
        /// Set once in the constructor to the template's section-content element.
        /// </summary>
        public override VisualElement contentContainer { get; }


        public SectionLarge()
        {
            var template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/section-large.uxml");
            var instantiatedTemplate = template.Instantiate().Children().First();
            // hierarchy.Add bypasses contentContainer and attaches the template as a direct child;
            // later Add calls, such as children declared in UXML, are routed into section-content.
            hierarchy.Add(instantiatedTemplate);
            contentContainer = instantiatedTemplate.Q<VisualElement>("section-content");
            _sectionContainer = instantiatedTemplate.Q<VisualElement>("section-container");
            _titleIcon = instantiatedTemplate.Q<VisualElement>("section-title-icon");
            _titleText = instantiatedTemplate.Q<Label>("section-title-text");
            _sectionTop = instantiatedTemplate.Q<VisualElement>("section-top");

            // Loaded once per section so every breadcrumb separator built in SelectThisPage can
            // reuse the same chevron texture.
            _rightChevron = MelveNexLoader.Addressable<Texture2D>("icons-white/chevron-right.png");
        }

        /// <summary>
        /// Chooses the title layout from IconAddress and Label: label only removes the icon
        /// element, neither removes the whole top bar, icon only sets the image and leaves the
        /// title text as the template had it, and both set image and text.
        /// </summary>
        internal void PostInit()
        {
            var hasIcon  = !string.IsNullOrEmpty(IconAddress);
            var hasLabel= !string.IsNullOrEmpty(Label);
            
            if (!hasIcon && hasLabel)
            {
                _titleIcon.RemoveFromHierarchy();
                SetLabel(Label);
            }
            else if (!hasIcon)
            {
                _sectionTop.RemoveFromHierarchy();
            }
            else if (!hasLabel)
            {
                SetImage(IconAddress);
            }
            else
            {
                SetImage(IconAddress);
                SetLabel(Label);
            }

            // Pages hide their title text after the layout choice; their Label still appears as a
            // breadcrumb button when the page is selected.
            if (!string.IsNullOrEmpty(TargetSectionLargeForBreadcrumbName))
            {
                _titleText.style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// Returns false without moving anything when this section is already the notebook's
        /// LastOpenedPage, and true once the switch has finished. In the shown code, Right is used
        /// for selection from list rows and Left for breadcrumb clicks.
        /// </summary>
        internal async Task<bool> SelectThisPage(bool transition = true, PageDirection pageDirection = PageDirection.Right)
        {
            AddToClassList("page");
            WelveNixVisualElement.OpenWithoutTransitionTrigger(this, true);
            
            
            // Must run before the section is moved into the main page further down, otherwise the
            // parent walk would start from the main page instead of the original location.
            SearchForRelevantElements();
            if (_targetNotebook == null) throw new Exception("To select this page, you must set the target last section large");
            if (_targetNotebook == null)
                throw new Exception(
                    "_targetNotebook is not given but the page has been selected." +
                    "This happens when a list element link this SectionLarge but the SectionLarge" +
                    "does not link a Notebook (it is a field of the uxml)");
            var lastOpenedPage = _targetNotebook.LastOpenedPage;
            
            // LastOpenedPage is set before the equality test, so re-selecting the current page
            // leaves it unchanged and returns false.
            _targetNotebook.LastOpenedPage = this;
            if (lastOpenedPage == this) return false;
                

            
            var breadcrumbsVisualElements = new List<VisualElement>();
            // Crumbs are inserted at index 0, so the current section, added first and without a
            // click handler, ends up last. Example: for a chain C, then B, then the main page
            // whose own previous link is null, the list goes from [C] to [chevron, C] to [B,
            // chevron, C]; the main page adds nothing.
            AddBreadcrumb(this, breadcrumbsVisualElements, false);
            UpdateBreadcrumbsRecursive(_previousSectionLarge, breadcrumbsVisualElements);
            // The container is cleared only after the new list is complete, then filled in list
            // order.
            TargetBreadCrumbContainer.Clear();
            breadcrumbsVisualElements.ForEach(element=>TargetBreadCrumbContainer.Add(element));
            
            _previousParent = parent;
            _targetNotebook.mainPage.Add(this);
            int transitionTriggerNumber;
            VisualElement auxPage;
            // Right uses trigger 1 and parks the old page in prevPage; Left uses trigger 0 and
            // parks it in nextPage. Any other value throws before the transition starts.
            switch (pageDirection)
            {
                case PageDirection.Right:
                    transitionTriggerNumber= 1;
                    auxPage = _targetNotebook.prevPage;
                    break;
                case PageDirection.Left:
                    transitionTriggerNumber = 0;
                    auxPage = _targetNotebook.nextPage;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(pageDirection), pageDirection, null);
            }
            
            if (transition)
            {
                // Removing the transition class and adding the trigger moves sectionPages to its
                // start offset without animation; the yielded frame lets that style apply, and
                // restoring the class and removing the trigger then animates sectionPages back.
                _targetNotebook.sectionPages.RemoveFromClassList("transition-page");
                _targetNotebook.sectionPages.AddTransitionTrigger(transitionTriggerNumber);
                await Task.Yield();
                _targetNotebook.Transitioning = true;
                
                _targetNotebook.sectionPages.AddToClassList("transition-page");
                
                _targetNotebook.sectionPages.RemoveTransitionTrigger(transitionTriggerNumber);
                   
                if (lastOpenedPage != null)
                {
                    // The old page is moved into the side page so it stays visible while
                    // sectionPages slides.
                    auxPage.Add(lastOpenedPage);
                    if (AppConfig.Platform == Platform.XR)
                    {
                        // This Step is crucial for VR !!
                        // This moves the page from the actual open page to the next page and then waits for transition
                        // This is necessary because while all elements have to be rendered the transition times need
                        // a rendered element.
                        auxPage.style.display = DisplayStyle.None;
                        await _targetNotebook.WaitForTransitionToEnd();
                        await Task.Yield();
                        auxPage.style.display = DisplayStyle.Flex;
                    
                        await Task.Yield();
                    }
                    else
                    {
                        await _targetNotebook.WaitForTransitionToEnd();
                    }
                }
            }
            

            // Runs with or without a transition: the old page goes back to the parent it had
            // before it was selected and is closed with the trigger number of the slide direction.
            if (lastOpenedPage != null)
            {
                lastOpenedPage._previousParent.Add(lastOpenedPage);
                WelveNixVisualElement.CloseWithoutTransition(lastOpenedPage, true, transitionTriggerNumber);
            }

            return true;

            // Puts one crumb at the front of the list. For nodes it first inserts a 32-pixel
            // chevron, then the button in front of it, which reselects that section with
            // PageDirection.Left and the same transition flag; the current page's own button gets
            // no click handler.
            void AddBreadcrumb(SectionLarge sectionLarge, List<VisualElement> breadcrumbsElements, bool isNode = true)
            {
                if (isNode)
                {
                    var chevron = new VisualElement
                    {
                        style =
                        {
                            backgroundImage = _rightChevron,
                            height = 32f,
                            width = 32f,
                            top = -4f
                        }
                    };
                    breadcrumbsElements.Insert(0, chevron);
                }

                var breadcrumbButton = new Button { text = sectionLarge.Label };
                if (isNode)
                {
                    breadcrumbButton.clicked += () => { _ = sectionLarge.SelectThisPage(transition, PageDirection.Left); };
                }

                breadcrumbsElements.Insert(0, breadcrumbButton);
            }

            // Follows _previousSectionLarge links upward, adding a crumb for each section whose
            // own previous link is set and differs from itself; a null start only logs an error
            // and leaves just the current page's crumb.
            void UpdateBreadcrumbsRecursive(SectionLarge nextSectionLarge, List<VisualElement> recursionItemsList)
            {
                if (nextSectionLarge == null)
                {
                    Debug.LogError("No previous section large");
                    return;
                }

                var previousSectionLarge = nextSectionLarge._previousSectionLarge;
                if (previousSectionLarge != null && nextSectionLarge != previousSectionLarge)
                {
                    AddBreadcrumb(nextSectionLarge, recursionItemsList, true);
                    UpdateBreadcrumbsRecursive(previousSectionLarge, recursionItemsList);
                }
            }
        }

        /// <summary>
        /// Usable only after SearchForRelevantElements has set _targetNotebook.
        /// </summary>
        private BreadcrumbContainer TargetBreadCrumbContainer => _targetNotebook.BreadcrumbContainer;

        
        /// <summary>
        /// Looks up the notebook by name when one is configured and otherwise keeps any notebook
        /// found earlier, then checks at most ten ancestors. A SectionLarge becomes the previous
        /// section and is searched in turn, so the whole chain is refreshed; a Notebook ends the
        /// walk with its main page as the previous section.
        /// </summary>
        private void SearchForRelevantElements()
        {
               if (!string.IsNullOrEmpty(TargetSectionLargeForBreadcrumbName))
               {
                   _targetNotebook = UIToolkitQueries.QueryFirst<Notebook>(TargetSectionLargeForBreadcrumbName);
               }

               var p = parent;
               for (var i=0;i<10;i++)
               {
                   
                   if (p == null) break;
                   if (p is SectionLarge s)
                   {
                       _previousSectionLarge = s;
                       _previousSectionLarge.SearchForRelevantElements();
                       break;
                   }
                   if (p is Notebook n)
                   {
                       _previousSectionLarge = n.mainPage;
                       break;
                   }
                   p = p.parent;
               }
        }

        private void SetImage(string address)
        {
            var icon = _titleIcon;
            // An empty address hides the icon element instead of removing it.
            if (string.IsNullOrEmpty(address))
            {
                icon.style.display = DisplayStyle.None;
                return;
            }
                
            var iconImage = MelveNexLoader.Addressable<Texture2D>(address);

            icon.style.backgroundImage = iconImage;
        }

        private void SetLabel(string text)
        {
            var titleLabel = this.Q<Label>("section-title-text");
            titleLabel.text = text;
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<SectionLarge, UxmlTraits>
        {
        }

        [Preserve]
        public new class UxmlTraits :  WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription _iconAddress =
                new() { name = "IconAddress", defaultValue = "" };
            private readonly UxmlStringAttributeDescription _labelText = new() { name = "Label", defaultValue = "" };
            private readonly UxmlStringAttributeDescription _targetBreadcrumbName = new() { name = "target-notebook-name", defaultValue = "" };
            private readonly UxmlBoolAttributeDescription _isBreadcrumb = new() { name = "is-breadcrumb", defaultValue = false};
            

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var parent = ve as SectionLarge;
                // Unlike ListElement1, the shared welvenix values are read before this element's
                // own attributes and before PostInit runs.
                GrabWelveNixValuesFromUxml(parent, bag, cc);
                parent.IconAddress = _iconAddress.GetValueFromBag(bag, cc);
                parent.Label = _labelText.GetValueFromBag(bag, cc);
                parent.ActiveBreadcrumb = _isBreadcrumb.GetValueFromBag(bag, cc);
                // PostInit needs all four values, so it is called only after they are assigned.
                parent.TargetSectionLargeForBreadcrumbName = _targetBreadcrumbName.GetValueFromBag(bag, cc);

                if (parent != null)
                    parent.PostInit();
            }
        }

        /// <summary>
        /// Direction of a page switch; it decides the transition trigger number and which side page
        /// holds the old page while it slides.
        /// </summary>
        public enum PageDirection
        {
            Right,
            Left
        }
    }
}
