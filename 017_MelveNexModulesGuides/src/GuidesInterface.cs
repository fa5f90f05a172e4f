/*
 * Gives code outside the guide module one entry point for state queries, the shared UI elements
 * and events, starting and ending guides, required clicks and state checks, each handed on to the
 * internal type that does the work. Its static constructor wires the guide buttons and starts a
 * per-frame loop that reapplies the active step's highlights.
 */
using System;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.PrimalRoutines;
using WelveNia.InputControls.Buttons;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace MelveNex.Modules.Guides
{
    public static class GuidesInterface
    {
        public static bool GuideIsActive => ActiveGuide != null;
        public static WelveNixGuide ActiveGuide => GuideState.ActiveStep?.Section.Guide;
        public static VisualElement GuideBarElement => GuideElements.GuideBar;
        public static VisualElement GuideFloatingPanel => GuideElements.FloatingPanel;
        public static Label GuideFloatingPanelText => GuideElements.FloatingPanelText;
        public static UnityEvent GuideStepActivatedEvent => GuideEvents.GuideStepActivatedEvent;
        public static UnityEvent GuideEndedEvent => GuideEvents.GuideEndedEvent;
        /// <summary>
        /// Reads ActiveStep directly, so it needs an active guide.
        /// </summary>
        public static VisualElement FloatingPanelTarget => GuideState.ActiveStep.FloatingPanelTarget;
        public static string GuideSectionDropdownPanelName => GuideSectionGUI.DropdownPanelName;

        /// <summary>
        /// Write-only; while a step is active, the handler receives that step's world target every
        /// frame.
        /// </summary>
        public static Action<MelveNexWorldInteractableData> HighlightGuideTargetAction
        {
            set => GuidesHighlighting.HighlightGuideTargetAction = value;
        }

        /// <summary>
        /// Runs before the first use of any member, such as Setup. The loop re-reads the step's
        /// highlight delegates every frame, so targets that appear or change while the step is
        /// active are picked up; it does nothing while no step is active or the guide is ending.
        /// </summary>
        static GuidesInterface()
        {
            GuideElementsEventHandling.HandleButtons();

            StaticCoroutineManager.DoEveryFrame(() =>
            {
                if (!GuideState.IsActive) return;
                if (GuideState.Ending) return;

                var activeStep = GuideState.ActiveStep;
                if (activeStep == null) return;

                GuidesHighlighting.HighlightVisualElements(activeStep.ElementToHighlight,
                    activeStep.ExtraElementsToHighlight);

                GuidesHighlighting.HighlightWorldInteractable(activeStep.WorldInteractableToHighlight);
            });
        }

        public static void Setup()
        {
            GuideProgressGUI.Setup();
            GuideActions.Hide();
        }

        public static async Task Begin(WelveNixGuide guide)
        {
            await GuideActions.Begin(guide);
        }

        public static async Task Begin(GuideSection section)
        {
            await GuideActions.Begin(section);
        }

        public static async Task End()
        {
            await GuideActions.End();
        }

        /// <summary>
        /// Each public overload passes the inner Button of its wrapper here.
        /// </summary>
        private static void RequireClick(Button button)
        {
            RequiredEventHandling.SetRequiredButtonToClick(button);
        }

        public static void RequireClick(IconButtonWithLabel button)
        {
            RequireClick(button.Button);
        }

        public static void RequireClick(TextButtonWithIcon button)
        {
            RequireClick(button.Button);
        }

        public static bool RequiredButtonClicked => RequiredEventHandling.RequiredButtonClicked;

        public static void SetStateCheck(GuideAppStateCheck check, Func<bool> func)
        {
            StateChecks.Set(check, func);
        }

        public static void RemoveStateCheck(GuideAppStateCheck check)
        {
            StateChecks.Remove(check);
        }

        public static void ShowInvalidStatePopup() => StateChecks.ShowPopup();
    }
}
