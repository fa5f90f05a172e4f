using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Player;
using Xunit;
using static MelveNex.Tests.SpacesJobs.SpacesInput;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.QuitJob
{
    /// <summary>Job N.62 (quit), alone in its process: the quit ends the program's loops for the rest of it.</summary>
    public class QuitJobTests
    {
        [Fact]
        public void QuittingSavesTheSpacesStillOpenInTheUsersState()
        {
            SignInAlice();
            SpaceMetaData space = Seed("Quit");
            ListSpaces(space);
            Select(space);
            ClickLoadButton();
            Until(() => SavedUserState().ProjectsTransforms.Any(t => t.ProjectId == space.SpaceId), "the space opened and saved by its load", 60);
            ClickUnloadButton();
            // The unload's syncs ended (StatePusher pushes nothing while anything loads), as the user sees the feed settle.
            Until(() => !LoadedSpaces.AnySpaceIsLoaded && !OtherVolatileState.IsLoading, "the space unloaded");
            // Basic mods (the free licence may not push the user's state), set as a try's mods line sets them.
            OnTheMainThread(() => MelveNex.Modules.Authorization.FeaturesModsInterface.ApplyMods(WelveNixMods.BasicLicense));

            OnTheMainThread(() => Assert.False(Program.Execute("quit")));

            Assert.Empty(SavedUserState().ProjectsTransforms);
            DeleteSeeded();
        }
    }
}
