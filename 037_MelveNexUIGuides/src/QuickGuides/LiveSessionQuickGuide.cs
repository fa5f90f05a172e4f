/*
 * Builds a one-section "Live Session" guide in the static constructor on first use of the class.
 * The step's async setup opens the collaboration dropdown, and other lambdas return the
 * automatic-collab toggle, the microphone and speaker toggles, and a check on whether that
 * dropdown is closed.
 */
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;

namespace MelveNex.UI.Guides.QuickGuides
{
    public static class LiveSessionQuickGuide
    {
        public static readonly WelveNixGuide Guide = new ("Live Session");

        static LiveSessionQuickGuide()
        {
            var liveSessionSection = new GuideSection("Live Session", "Enable live session along with audio input/output.");

            Guide.Add(liveSessionSection);

            liveSessionSection.Add(new GuideStep("Enable live session", null, null, async () =>
                {
                    // The menu button is activated only while the panel is closed, so an already
                    // open panel is left as it is.
                    if (UIToolkitElements.CollabDropdownPanel.IsClosed)
                    {
                        await InputSimulation.Activate(UIToolkitElements.CollabMenuButton);
                    }
                },
                () => { return UIToolkitElements.AutomaticCollabToggle.Toggle; },
                () => new[] { UIToolkitElements.MicrophoneEnabled.Toggle, UIToolkitElements.SpeakerEnabled.Toggle }, null,
                () => UIToolkitElements.CollabDropdownPanel.IsClosed, () => UIToolkitElements.CollabDropdownPanel, null,
                "Ensure live session, microphone, and speaker are enabled."));
        }
    }
}
