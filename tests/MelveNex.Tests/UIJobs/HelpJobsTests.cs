/*
 * Signs in, opens the display-size quick guide through the help menu, checks that its guide bar is
 * shown, then ends the guide on the main thread and confirms nothing was logged.
 */
using MelveNex.Modules.Guides;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.UIJobs
{
    /// <summary>Job J.52 (a quick guide from the help menu), typed at the running program.</summary>
    public class HelpJobsTests
    {
        [Fact]
        public void TheHelpMenuBeginsTheDisplaySizeQuickGuide()
        {
            SignInAlice();

            Lines("click help-dropdown-button", "click Quick Guides", "click Display Size");
            Until(() => GuidesInterface.GuideIsActive, "the guide begun");

            Assert.True(Displayed(GuidesInterface.GuideBarElement.name));
            // End runs through OnTheMainThread and its returned value is discarded. The wait below
            // is what confirms the guide has stopped.
            OnTheMainThread(() => _ = GuidesInterface.End());
            Until(() => !GuidesInterface.GuideIsActive, "the guide ended");
            NothingLogged();
        }
    }
}
