/*
 * Builds the introductory guide once, in a static constructor, and exposes it as a read-only
 * field. The guide is bound to the tutorial space id, and its begin and end hooks wrap the common
 * tutorial setup with a flag on the server syncing state. Its four sections are added in list
 * order. On completion it shows a popup that, outside mobile, offers to start the next tutorial.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.UI.Guides.Tutorials.T1;
using MelveNex.UI.UIActions;
using WelveNia.Container.Advanced;

namespace MelveNex.UI.Guides.Tutorials.T0
{
    public static class Tutorial0
    {
        public static readonly WelveNixGuide Guide;
        
        static Tutorial0()
        {
            Guide = new WelveNixGuide("Introduction", new[] { Tutorial0Common.SpaceId },
                false,
                onBegin: async () =>
                {
                    // The flag is raised before the common begin runs and, in the end hook,
                    // lowered only after the common end finishes, so it is set for the whole of
                    // both.
                    ServerSyncingAppState.TutorialWithSharedSpaceIsActive = true;
                    await TutorialsCommon.OnBegin();
                },
                onEnd: async () =>
                {
                    await TutorialsCommon.OnEnd();
                    ServerSyncingAppState.TutorialWithSharedSpaceIsActive = false;
                },
                onComplete: ShowCompletedPopup);

            // Each entry is read from a section class's static field, which runs that class's
            // static constructor first if it has not run yet.
            Guide.AddRange(new List<GuideSection>
            {
                Tutorial0Section0.Section,
                Tutorial0Section1.Section,
                Tutorial0Section2.Section,
                Tutorial0Section3.Section
            });
        }

        private static async Task ShowCompletedPopup()
        {
            string titleIconPath = "icons-white/award.png";
            string titleText = "Congratulations!";
            string contentText =
                $"You've taken the first steps in understanding WelveNix. Ready for more? The next tutorial guides you on starting with your own spaces and data, and sharing them with others.";
            string contentWithExtraSpaceText = $"For further insights, we recommend exploring the following resources:";
            bool contentHasExtraSpace = false;
            string toggleText = $"Don't show this again.";
            
            // Mobile gets no path to the next tutorial: the label reads Okay, the cancel button is
            // hidden and the accept handler returns at once.
            string primaryButtonText = AppConfig.Platform == Platform.Mobile ? "Okay" : $"Next Tutorial";

            new SimplePopup(
                titleIconPath,
                titleText,
                contentText,
                contentWithExtraSpaceText,
                contentHasExtraSpace,
                toggleText,
                onCheckboxValueChanged: null,
                showCancel: AppConfig.Platform != Platform.Mobile,
                cancelLabel: "End Tutorials",
                onCancel: null,
                primaryButtonText,
                onAccept: () =>
                {
                    if (AppConfig.Platform == Platform.Mobile)
                    {
                        return;
                    }

                    // Reading Tutorial1.Guide runs that class's static constructor on first
                    // access, so the next guide may be built only at this point.
                    GuidesInterface.Begin(Tutorial1.Guide);
                },
                onCreate: TutorialsCommon.AddKnowledgeBaseLinks);
            
            // The popup is not awaited, so this task completes as soon as the popup is created;
            // this await only gives the async method something to await.
            await Task.CompletedTask;
        }
    }
}
