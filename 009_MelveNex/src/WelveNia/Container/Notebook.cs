/*
 * Builds a paged notebook view from a UXML template. The constructor instantiates the template,
 * finds the previous, next and main page sections, and inserts a scroll view into the pages row
 * that receives any children added to the notebook. UXML creation copies the icon and label
 * attributes onto the main page, then runs PostInit on all three pages. StartInit hides the side
 * pages on XR.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia.NavigationalControls.Breadcrumbs;
using UnityEngine;
using UnityEngine.UIElements;

namespace WelveNia.Container
{
    public class Notebook : WelveNixVisualElementContainer
    {
        internal readonly SectionLarge prevPage;
        internal readonly SectionLarge nextPage;
        internal readonly SectionLarge mainPage;
        public readonly BreadcrumbContainer BreadcrumbContainer;

        internal readonly VisualElement sectionPages;
        public SectionLarge LastOpenedPage;

        public override VisualElement contentContainer { get; }

        public Notebook()
        {
            // Only the template's first root child is attached, and the named lookups below search
            // within it.
            var container = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/Containers/notebook.uxml")
                .Instantiate().Children().First();
            hierarchy.Add(container);
            BreadcrumbContainer = container.Q<BreadcrumbContainer>();
            prevPage = container.Q<SectionLarge>("prevPage");
            nextPage = container.Q<SectionLarge>("nextPage");
            mainPage = container.Q<SectionLarge>("mainPage");
            sectionPages = container.Q("section-pages");

            var scrollView = new ScrollView();
            scrollView.style.flexShrink = 0;
            scrollView.style.width = new StyleLength(Length.Percent(100));
            // Index 1 places the scroll view after the row's first child rather than at its end.
            sectionPages.Insert(1, scrollView);
            // Because the scroll view is the content container, children added to the notebook,
            // including UXML children, land inside it.
            contentContainer = scrollView;

            scrollView.AddToClassList("list-like-windows");
            scrollView.Add(mainPage);
        }

        private void PostInit()
        {
            prevPage.PostInit();
            nextPage.PostInit();
            mainPage.PostInit();
        }

        public void StartInit()
        {
            if (AppConfig.Platform == Platform.XR) {
                prevPage.style.display = DisplayStyle.None;
                nextPage.style.display = DisplayStyle.None;
            }
        }

        /// <summary>
        /// Removes the transition class, fires the trigger, then re-adds the class, with short
        /// awaits so the steps are not all applied in one synchronous run; being async void,
        /// callers cannot await it.
        /// </summary>
        internal async void TransitionRight()
        {

            sectionPages.RemoveFromClassList("transition-page");
            await Task.Delay(10);
            sectionPages.AddTransitionTrigger(1);

            await Task.Delay(10);
            sectionPages.AddToClassList("transition-page");
        }


        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlFactory : UxmlFactory<Notebook, UxmlTraits> { }
        
        [UnityEngine.Scripting.Preserve]
        public new class UxmlTraits : WelveNixUxmlTraits
        {
            private readonly UxmlStringAttributeDescription _iconAddress = new()
                { name = "IconAddress", defaultValue = "" };

            private readonly UxmlStringAttributeDescription _labelText = new()
                { name = "Label", defaultValue = "" };


            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var notebook = ve as Notebook;
                GrabWelveNixValuesFromUxml(notebook, bag, cc);

                // Set before PostInit below so the main page initialises with these values.
                notebook.mainPage.IconAddress = _iconAddress.GetValueFromBag(bag, cc);
                notebook.mainPage.Label = _labelText.GetValueFromBag(bag, cc);

                notebook.PostInit();
            }
        }
    }
}
