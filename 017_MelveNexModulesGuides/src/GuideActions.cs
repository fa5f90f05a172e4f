using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.MelveNexRoutines.Helpers;
using UnityEngine;

namespace MelveNex.Modules.Guides
{
    /// <summary>
    /// Runs a guide: begins a guide or one of its sections, shows each step in the guide bar and
    /// floating panel, moves on when a step is done or Next is clicked, and ends the guide.
    /// </summary>
    internal static class GuideActions
    {
        private static bool _showingMoreText;

        static GuideActions()
        {
            GuideElements.FloatingPanelReadMoreOrLessButton.Button.clicked += ToggleMoreText;
        }

        /// <summary>
        /// Begins the guide at its first section.
        /// </summary>
        internal static async Task Begin(WelveNixGuide guide)
        {
            var firstSection = guide.Sections.FirstOrDefault();
            if (firstSection == null)
            {
                Debug.LogError($"Guide \"{guide.Name}\" has no sections.");
                return;
            }

            await Begin(firstSection);
        }

        /// <summary>
        /// Begins the section at its first step. Another running guide is ended first; a section
        /// of the running guide restarts there without beginning the guide again.
        /// </summary>
        internal static async Task Begin(GuideSection section)
        {
            var guide = section.Guide;
            var firstStep = section.Steps.FirstOrDefault();
            if (firstStep == null)
            {
                Debug.LogError($"Guide section \"{section.Name}\" has no steps.");
                return;
            }

            GuideState.Beginning = true;
            try
            {
                var runningGuide = GuideState.ActiveStep?.Section.Guide;
                if (runningGuide == guide)
                {
                    GuideState.Restarting = true;
                    CancelWaitingForDone();
                }
                else
                {
                    if (runningGuide != null)
                        await End();
                    if (guide.OnBegin != null)
                        await guide.OnBegin();
                    GuideProgressGUI.Reinit(guide);
                }

                StateChecks.RemovePopup();
                Show(guide);
                if (section.OnBegin != null)
                    await section.OnBegin();
                await ActivateStep(firstStep);
            }
            finally
            {
                GuideState.Beginning = false;
                GuideState.Restarting = false;
            }
        }

        /// <summary>
        /// Moves to the next step, the next section's first step after a section's last step, or
        /// completes and ends the guide after its last step.
        /// </summary>
        internal static async Task ActivateNextStep()
        {
            if (!GuideState.IsActive || GuideState.Ending)
                return;

            var nextStep = GuideState.NextStep;
            if (nextStep != null)
            {
                await ActivateStep(nextStep);
                return;
            }

            var nextSection = GuideState.NextSection;
            if (nextSection != null)
            {
                await Begin(nextSection);
                return;
            }

            var guide = GuideState.ActiveStep.Section.Guide;
            await End();
            if (guide.OnComplete != null)
                await guide.OnComplete();
        }

        /// <summary>
        /// Stops the running guide: the step's wait, highlights and state checks are dropped, the
        /// guide's end routine runs and the guide is hidden.
        /// </summary>
        internal static async Task End()
        {
            if (!GuideState.IsActive || GuideState.Ending)
                return;

            GuideState.Ending = true;
            try
            {
                var guide = GuideState.ActiveStep.Section.Guide;
                CancelWaitingForDone();
                StateChecks.Clear();
                StateChecks.RemovePopup();
                GuidesHighlighting.HighlightVisualElements(null);
                GuidesHighlighting.HighlightGuideTargetAction?.Invoke(null);
                if (guide.OnEnd != null)
                    await guide.OnEnd();
                GuideState.ActiveStep = null;
                Hide();
                GuideEvents.GuideEndedEvent.Invoke();
            }
            finally
            {
                GuideState.Ending = false;
            }
        }

        /// <summary>
        /// Hides the guide bar and the floating panel.
        /// </summary>
        internal static void Hide()
        {
            GuideElements.Collapse();
            GuideElements.GuideBar.SetDisplayed(false);
            GuideElements.FloatingPanelTemplateContainer.SetDisplayed(false);
        }

        private static void Show(WelveNixGuide guide)
        {
            GuideElements.GuideName.text = guide.Name;
            // A quick guide is shown in its floating panel only.
            GuideElements.GuideBar.SetDisplayed(!guide.IsQuickGuide);
            GuideElements.FloatingPanelTemplateContainer.SetDisplayed(true);
        }

        private static async Task ActivateStep(GuideStep step)
        {
            CancelWaitingForDone();
            GuideState.ActiveStep = step;

            var section = step.Section;
            var steps = section.Steps.ToList();
            GuideElements.SectionNumber.text = (section.Index + 1).ToString();
            GuideElements.SectionName.text = section.Name;
            GuideElements.CurrentStepNumber.text = (step.Index + 1).ToString();
            GuideElements.TotalStepCount.text = steps.Count.ToString();
            GuideElements.ExpandedStepText.text = step.ExpandedText ?? "";
            GuideElements.ExpandedStepImage.style.backgroundImage = step.ExpandedImage;
            GuideElements.ExpandedStepImage.SetDisplayed(step.ExpandedImage != null);

            GuideElements.FloatingPanelHeader.text = step.FloatingPanelHeader ?? step.Name;
            _showingMoreText = false;
            ShowFloatingPanelText(step);
            GuideElements.FloatingPanelReadMoreOrLessButton.SetDisplayed(!string.IsNullOrEmpty(step.FloatingPanelMoreText));
            GuideElements.FloatingPanelNextActionLabel.text = step.FloatingPanelNextActionText ?? "";
            GuideElements.FloatingPanelNextActionLabel.SetDisplayed(!string.IsNullOrEmpty(step.FloatingPanelNextActionText));
            // A step with a done check moves on by itself; the others wait for Next.
            GuideElements.FloatingPanelNextButton.SetDisplayed(step.Done == null);
            GuideElements.NextButton.SetDisplayed(step.Done == null);

            GuideProgressGUI.SetProgress(step);

            if (step.OnActivate != null)
                await step.OnActivate();

            // The guide may have moved on or ended while the step's own routine ran.
            if (GuideState.ActiveStep != step)
                return;

            GuideEvents.GuideStepActivatedEvent.Invoke();

            if (step.Done != null)
                _ = WaitForDoneThenActivateNextStep(step);
        }

        private static async Task WaitForDoneThenActivateNextStep(GuideStep step)
        {
            var cancelTokenSource = new CancellationTokenSource();
            GuideState.DoneCancelTokenSource = cancelTokenSource;
            try
            {
                await Async.WaitUntilTrue(step.Done, -1, Async.DefaultCheckInterval, cancelTokenSource);
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (WaitedTooLongException)
            {
                return;
            }

            if (GuideState.ActiveStep == step && !GuideState.Ending)
                await ActivateNextStep();
        }

        private static void CancelWaitingForDone()
        {
            GuideState.DoneCancelTokenSource?.Cancel();
            GuideState.DoneCancelTokenSource = null;
        }

        private static void ToggleMoreText()
        {
            var step = GuideState.ActiveStep;
            if (step == null)
                return;
            _showingMoreText = !_showingMoreText;
            ShowFloatingPanelText(step);
        }

        private static void ShowFloatingPanelText(GuideStep step)
        {
            var text = step.FloatingPanelText ?? "";
            if (_showingMoreText && !string.IsNullOrEmpty(step.FloatingPanelMoreText))
                text += "\n\n" + step.FloatingPanelMoreText;
            GuideElements.FloatingPanelText.text = text;
            GuideElements.FloatingPanelReadMoreOrLessButton.Label.text = _showingMoreText ? "Read less" : "Read more";
        }
    }
}
