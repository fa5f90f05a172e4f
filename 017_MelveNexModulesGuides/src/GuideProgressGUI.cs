/*
 * Draws a guide's progress as a row of section lines, each sized by its share of the guide's steps
 * and filled up to the active step. Setup builds a pool of line widgets, Reinit rebinds them to a
 * new guide's sections by position and grows the pool when needed, and SetProgress updates every
 * line's bar and start marker for a given step. Each widget also owns a dropdown panel, opened
 * from its start marker, that offers to restart its section.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using WelveNia;
using WelveNia.Container.Dropdowns;
using WelveNia.InputControls.Buttons;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.Guides
{
    /// <summary>
    /// Keeps a pool of section progress lines that are reused across guides instead of built
    /// again.
    /// </summary>
    internal static class GuideProgressGUI
    {
        private const string SectionTemplateAddress =
            "UXML_Templates/InformationComponents/sections-progress-line.uxml";

        /// <summary>
        /// Index i holds the widget for the section at position i; the list only grows.
        /// </summary>
        private static readonly List<GuideSectionGUI> SectionGUIPool = new List<GuideSectionGUI>();
        /// <summary>
        /// A guide with more sections than this makes _Reinit grow the pool to fit.
        /// </summary>
        private const int SectionPoolSize = 8;

        /// <summary>
        /// Builds the first SectionPoolSize widgets from the section template; without it, Reinit
        /// would build each widget on demand.
        /// </summary>
        internal static void Setup()
        {
            var sectionTemplate = MelveNexLoader.Addressable<VisualTreeAsset>(SectionTemplateAddress);
            for (var i = 0; i < SectionPoolSize; i++)
            {
                var sectionGUI = new GuideSectionGUI(sectionTemplate.Instantiate());
                SectionGUIPool.Add(sectionGUI);
            }
        }

        /// <summary>
        /// Logs any failure with a note about the progress bar and then rethrows it, so callers
        /// still see the exception.
        /// </summary>
        internal static void Reinit(WelveNixGuide guide)
        {
            try
            {
                _Reinit(guide);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("Failed to reinitialize guide progress bar.");
                throw;
            }
        }
        
        private static void _Reinit(WelveNixGuide guide)
        {
            // Detaches every pooled line first, including ones the new guide will not use, so a
            // guide with fewer sections than the last one leaves no stale lines behind.
            foreach (var sectionGUI in SectionGUIPool)
                sectionGUI.Container.parent?.Remove(sectionGUI.Container);
            
            foreach (var section in guide.Sections)
            {
                // For example, with the 8 widgets built by Setup and a guide of 10 sections, the
                // sections at index 8 and 9 each add one widget here.
                while (SectionGUIPool.Count <= section.Index)
                    SectionGUIPool.Add(new GuideSectionGUI(
                        MelveNexLoader.Addressable<VisualTreeAsset>(SectionTemplateAddress).Instantiate()));
                // Bind appends the container to the progress section, so lines appear in the order
                // of guide.Sections.
                SectionGUIPool[section.Index].Bind(section);
                section.GUI = SectionGUIPool[section.Index];
            }
        }

        /// <summary>
        /// Earlier sections show full, the step's own section is filled to the step's position, and
        /// later sections are empty. With sections of 4 and 3 steps and the second step of the
        /// second section active, the first bar runs 0 to 3 at 3 and the second runs 0 to 2 at 1.
        /// </summary>
        internal static void SetProgress(GuideStep step)
        {
            var sections = step.Section.Guide.Sections.ToList();

            foreach (var section in sections)
            {
                var progressBar = section.GUI.ProgressBar;
                progressBar.lowValue = 0f;
                progressBar.highValue = section.Steps.Count() - 1;

                // Marks the start of every section up to and including the active one as reached;
                // the class is only added here, and Bind is what clears it.
                if (sections.IndexOf(section) <= sections.IndexOf(step.Section))
                    section.GUI.StartMarkerRendered.AddToClassList(GuideSectionGUI.SectionReachedClass);

                if (sections.IndexOf(section) < sections.IndexOf(step.Section))
                {
                    progressBar.value = progressBar.highValue;
                }

                else if (section == step.Section)
                {
                    var steps = section.Steps.ToList();
                    progressBar.value = steps.IndexOf(step);
                }

                else
                    progressBar.value = progressBar.lowValue;
            }
        }
    }

    internal class GuideSectionGUI
    {
        internal const string SectionReachedClass = "progress-marker-done";
        private const string SectionNotReachedClass = "progress-marker";
        
        internal readonly TemplateContainer Container;
        internal readonly VisualElement StartMarkerPickable;
        internal readonly VisualElement StartMarkerRendered;
        internal readonly ProgressBar ProgressBar;
        private readonly VisualElement _endMarker;
        private readonly TemplateContainer _dropdownPanelContainer;
        private readonly DropdownPanel _dropdownPanel;
        private readonly TextButtonWithIcon _restartButton;

        /// <summary>
        /// Moves the dropdown panel out of the line's template into a platform-chosen parent and
        /// positions it absolutely, so it is laid out apart from the line; a platform other than
        /// the five listed throws ArgumentOutOfRangeException.
        /// </summary>
        internal GuideSectionGUI(TemplateContainer container)
        {
            Container = container;
            StartMarkerPickable = container.Q<VisualElement>("marker-beginning");
            StartMarkerRendered = container.Q<VisualElement>("marker-beginning-small");

            ProgressBar = container.Q<ProgressBar>();
            _endMarker = container.Q<VisualElement>("marker-end");
            _dropdownPanelContainer = container.Q<TemplateContainer>("section-dropdown-panel");
            _dropdownPanel = _dropdownPanelContainer.Q<DropdownPanel>();
            _restartButton = _dropdownPanel.Q<TextButtonWithIcon>("restart-button");

            _dropdownPanelContainer.style.position = Position.Absolute;
            (AppConfig.Platform switch
            {
                Platform.Steam => UIToolkitElementsQueries.UIToolkitElements.StandardGuideSectionPanelParent,
                Platform.Desktop => UIToolkitElementsQueries.UIToolkitElements.StandardGuideSectionPanelParent,
                Platform.Mobile => UIToolkitElementsQueries.UIToolkitElements.StandardGuideSectionPanelParent,
                Platform.Quest => UIToolkitElementsQueries.UIToolkitElements.StandardGuideSectionPanelParent,
                Platform.Xr => UIToolkitElementsQueries.UIToolkitElements.XRDropdownPanelParent,
                _ => throw new System.ArgumentOutOfRangeException()
            }).Add(_dropdownPanelContainer);
            WelveNixVisualElement.CloseWithoutTransition(_dropdownPanel, true, 0);

            RegisterCallbacks();

            // Each widget registers its own per-frame update, which moves the panel only while it
            // is displayed.
            StaticCoroutineManager.DoEveryFrame(UpdateDropdownPosition);
        }

        private void UpdateDropdownPosition()
        {
            if (_dropdownPanel == null || _dropdownPanelContainer == null || StartMarkerPickable == null)
                return;

            if (!_dropdownPanel.IsDisplayed())
                return;

            _dropdownPanelContainer.MoveNextTo(StartMarkerPickable, 7);
        }

        public const string DropdownPanelName = "guide-section-dropdown-panel";

        private void RegisterCallbacks()
        {
            StartMarkerPickable.RegisterCallback<PointerUpEvent>(_ => { WelveNixVisualElement.OpenOrClose(_dropdownPanel); });
        }

        internal void Bind(GuideSection section)
        {
            section.GUI = this;
            GuideElements.ProgressSection.Add(section.GUI.Container);
            var guide = section.Guide;
            var totalStepCount =
                section.Guide.Sections.Sum(item => item.Steps.Count());
            // Width is the section's share of all steps in the guide: 3 steps out of 12 gives 25
            // percent.
            section.GUI.Container.style.width =
                Length.Percent(100.00f * (section.Steps.Count() / (float)totalStepCount));
            _dropdownPanel.SetDisplayed(false);
            StartMarkerRendered.RemoveFromClassList(SectionReachedClass);
            StartMarkerRendered.AddToClassList(SectionNotReachedClass);
            _endMarker.SetDisplayed(section == guide.Sections.Last());
            _dropdownPanel.SetLabel(section.Name ?? "");
            _dropdownPanel.Q<VisualElement>("panel-content").Q<Label>().text = section.Description;
            _restartButton.Button.ReplaceClickHandler(() => GuideActions.Begin(section));
        }
    }
}
