/*
 * Builds a one-section "Display Settings" guide in the static constructor, so `Guide` is filled
 * the first time the class is touched. Its single step opens the help quick-controls dropdown. It
 * supplies lambdas that return the UI display size control, an array holding the Accept button,
 * and a check that reads true once that dropdown panel is closed.
 */
using System.Threading.Tasks;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.GuestViewer;
using MelveNex.Modules.UIToolkitMelveNex;

namespace MelveNex.UI.Guides.QuickGuides
{
    public static class DisplaySettingsQuickGuide
    {
        public static readonly WelveNixGuide Guide = new ("Display Settings");

        static DisplaySettingsQuickGuide()
        {
            var displaySettingsSection = new GuideSection("Display settings", "Adjust display settings such as the UI display size affecting text, buttons, etc.");

            Guide.Add(displaySettingsSection);

            // The step's setup delegate opens the dropdown each time the step runs. The panel it
            // opens is the same one the closed-check and the last panel lambda read.
            displaySettingsSection.Add(new GuideStep("Adjust UI display size", null, null, () =>
                {
                    UIToolkitInterface.Open(GuestViewerInterface.HelpQuickControlsDropdownPanel);
                    // The delegate must return a Task, so the synchronous `Open` call is followed
                    // by an already completed task.
                    return Task.CompletedTask;
                },
                () =>  GuestViewerInterface.HelpUIDisplaySizeQuickControl,
                () => new[] { GuestViewerInterface.HelpQuickControlsAcceptButton },
                null, () => GuestViewerInterface.HelpQuickControlsDropdownPanel.IsClosed,
                () => GuestViewerInterface.HelpQuickControlsDropdownPanel, null,
                "Adjust UI display size until text is readable and buttons are clickable.", null, "Click Accept to keep changes."));
        }
    }
}
