/*
 * Looks up the guide bar, floating panel and expanded-section elements of the loaded UI once and
 * keeps them in static fields that the rest of the guide code reads and updates. The expanded
 * section is private, so its visibility changes only through Expand, Collapse and ToggleExpansion,
 * which also keep the expand button's chevron in step with it. GuideElementsEventHandling connects
 * the bar's buttons to GuideActions and to the toggle.
 */
using MelveNex.Core.Data.GUI;
using MelveNex.Core.PrimalRoutines;
using WelveNia;
using WelveNia.InputControls.Buttons;
using UnityEngine.UIElements;

namespace MelveNex.Modules.Guides
{
    internal static class GuideElements
    {
        internal static readonly WelveNixVisualElement GuideBar;
        internal static readonly VisualElement ProgressSection;
        internal static readonly IconButtonWithLabel ExitButton;
        internal static readonly IconButtonWithLabel NextButton;
        internal static readonly Label GuideName;
        internal static readonly Label SectionNumber;
        internal static readonly Label SectionName;
        internal static readonly TemplateContainer FloatingPanelTemplateContainer;
        internal static readonly VisualElement FloatingPanel;
        internal static readonly Label FloatingPanelHeader;
        internal static readonly Label FloatingPanelText;
        internal static readonly TextButton FloatingPanelReadMoreOrLessButton;
        internal static readonly Label FloatingPanelNextActionLabel;
        internal static readonly IconButtonWithLabel FloatingPanelNextButton;
        internal static readonly IconButtonWithLabel ExpandButton;
        internal static readonly Label StepName;
        internal static readonly Label CurrentStepNumber;
        internal static readonly Label TotalStepCount;
        private static readonly VisualElement ExpandedSection;
        internal static readonly Label ExpandedStepText;
        internal static readonly VisualElement ExpandedStepImage;

        /// <summary>
        /// Runs once, before the first access to any member, so every name below is resolved
        /// against whatever visual tree exists at that moment. GuideBar, the floating panel
        /// container and the expand button are looked up without a root; the rest are scoped to
        /// GuideBar, the floating panel or their children.
        /// </summary>
        static GuideElements()
        {
            GuideBar = UIToolkitQueries.QueryFirst<WelveNixVisualElement>("guide-bar");
            ProgressSection = UIToolkitQueries.QueryFirst<VisualElement>(GuideBar,
                "progress-section");
            ExitButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>(GuideBar, "guide-exit-button");
            NextButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>(GuideBar, "guide-forward-button");
            GuideName = UIToolkitQueries.QueryFirst<Label>(GuideBar, "guide-name");
            SectionName = UIToolkitQueries.QueryFirst<Label>(GuideBar, "section-name");
            SectionNumber = UIToolkitQueries.QueryFirst<Label>(GuideBar, "section-number");

            FloatingPanelTemplateContainer =
                UIToolkitQueries.QueryFirst<TemplateContainer>("guide-floating-panel");
            FloatingPanel = UIToolkitQueries.QueryFirst<VisualElement>(FloatingPanelTemplateContainer,
                "guide-floating-panel");
            FloatingPanelHeader = UIToolkitQueries.QueryFirst<Label>(FloatingPanel,
                "floating-panel-header-label");
            FloatingPanelText =
                UIToolkitQueries.QueryFirst<Label>(FloatingPanel, "floating-content-text-label");
            FloatingPanelReadMoreOrLessButton =
                UIToolkitQueries.QueryFirst<TextButton>(FloatingPanel, "read-more-or-less-button");
            FloatingPanelNextActionLabel =
                UIToolkitQueries.QueryFirst<Label>(FloatingPanel, "next-action-label");
            FloatingPanelNextButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>(FloatingPanel,
                "next-button");

            // The expanded step image and text sit under the "main" child of the expanded section;
            // the text is a Label found inside the "text" element, queried by type rather than by
            // name.
            ExpandedSection = UIToolkitQueries.QueryFirst<VisualElement>(GuideBar, "expanded-section");
            VisualElement expandedSectionMain = UIToolkitQueries.QueryFirst<VisualElement>(ExpandedSection, "main");
            ExpandedStepImage = UIToolkitQueries.QueryFirst<VisualElement>(expandedSectionMain, "image");
            ExpandedStepText = UIToolkitQueries.QueryFirst<Label>(
                UIToolkitQueries.QueryFirst<VisualElement>(expandedSectionMain, "text"));

            // Hides the container that holds the back button rather than the button itself, so the
            // whole slot is hidden; no field keeps the back button.
            VisualElementHelpers.SetDisplayed(
                UIToolkitQueries.QueryFirst<IconButtonWithLabel>(GuideBar, "guide-back-button").parent, false);

            ExpandButton = UIToolkitQueries.QueryFirst<IconButtonWithLabel>("guide-expand-button");

            var progressionNumber =
                UIToolkitQueries.QueryFirst<VisualElement>(GuideBar, "step-progression");
            CurrentStepNumber = UIToolkitQueries.QueryFirst<Label>(progressionNumber, "current-step-number");
            TotalStepCount = UIToolkitQueries.QueryFirst<Label>(progressionNumber, "total-step-count");
        }

        internal static void Expand()
        {
            VisualElementHelpers.SetDisplayed(ExpandedSection, true);
            ExpandButton.SetImage("icons-white/chevron-down.png");
        }

        internal static void Collapse()
        {
            VisualElementHelpers.SetDisplayed(ExpandedSection, false);
            ExpandButton.SetImage("icons-white/chevron-up.png");
        }

        /// <summary>
        /// Uses the displayed state of the section itself as the only record of expansion, so
        /// calling Expand or Collapse directly keeps the toggle correct.
        /// </summary>
        internal static void ToggleExpansion()
        {
            if (VisualElementHelpers.IsDisplayed(ExpandedSection))
                Collapse();
            else
                Expand();
        }
    }

    /// <summary>
    /// Connects the guide's buttons to their actions; both the bar's Next button and the floating
    /// panel's Next button advance to the next step.
    /// </summary>
    internal static class GuideElementsEventHandling
    {
        /// <summary>
        /// Each call adds another handler to every button, so a second call would make one click
        /// run its action twice; GuidesInterface's static constructor calls it once.
        /// </summary>
        internal static void HandleButtons()
        {
            GuideElements.NextButton.Button.clicked += () => GuideActions.ActivateNextStep();
            GuideElements.ExitButton.Button.clicked += () => GuideActions.End();
            GuideElements.ExpandButton.Button.clicked += () => GuideElements.ToggleExpansion();

            GuideElements.FloatingPanelNextButton.Button.clicked += () => GuideActions.ActivateNextStep();
        }
    }
}
