using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Guides;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using Unity.Services.Lobbies;
using UnityEngine;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Controls
{
    /// <summary>
    /// The jobs that the stand-in player's controls unblock, typed at the running program with the default settings:
    /// an open space's live session (jobs 12, 44), link labels (3, 4), a switch (45), a dropdown (49), a list row
    /// dragged (19), the collaboration panel (44) and the Live Session quick guide (52).
    /// </summary>
    public class ControlsJobsTests
    {
        private static SpaceMetaData _space;

        /// <summary>Lets real time pass while frames run, as the user waits.</summary>
        private static void Wait(double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Line("frames 1");
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Bob signed in from the login panel, for the jobs that write to the servers: a space opened with its live session on
        /// the free licence pushes the user's workspace state, which every later sign-in of that user refuses (other areas sign alice in).
        /// </summary>
        private static void SignInBob()
        {
            UIJobs.TypedInput.Start();
            if (SignedUserData.LoggedIn && SignedUserData.Email == "bob@melvenex.test") return;
            LogOutIfSignedIn();
            Lines("type login-user bob@melvenex.test", "type login-password bob-test-1", "click login-button");
            Until(() => SignedUserData.LoggedIn && !LoginPanelDisplayed, "bob signed in");
        }

        /// <summary>The projects list opened (closed first when open): opening it syncs the user's spaces into it.</summary>
        private static void OpenProjectsList()
        {
            if (Displayed("projects-list")) Lines("click qb-button-projects");
            Lines("click qb-button-projects");
        }

        /// <summary>Bob's seeded space opened from the projects list with the load button (its live session hosted).</summary>
        private static SpaceMetaData OpenSpace()
        {
            SignInBob();
            _space ??= SeedSpaces();
            if (LoadedSpaces.IsLoaded(_space)) return _space;
            OpenProjectsList();
            Until(() => AvailableProjects.List.Any(p => p.SpaceId == _space.SpaceId), "bob's spaces listed");
            var row = UIToolkitElements.ExplorerAvailableProjectsList.GetRootElementForIndex(AvailableProjects.List.FindIndex(p => p.SpaceId == _space.SpaceId));
            Lines("frames 10"); // the list's own selection steps run a frame each; a click meanwhile is ignored
            OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(row));
            Until(() => GlobalSelector.SelectedSpaceMeta?.SpaceId == _space.SpaceId, "the space selected");
            Lines("frames 5");
            ClickLoadButton();
            Until(() => LoadedSpaces.IsLoaded(_space) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space loaded", 60);
            return _space;
        }

        [Fact]
        public void AnOpenSpaceWithItsLiveSessionKeepsTheFramesRunningPastFifteenSeconds()
        {
            OpenSpace();
            Until(() => MultiplayerAPI.ConnectedLobby != null, "the space's live session hosted (its lobby heartbeat every 15 s)");
            int frame = Time.frameCount;

            // A frame that never ends (a coroutine looping inside it) fails here instead of holding the test run.
            Task running = Task.Run(() => Wait(16));
            Assert.True(running.Wait(TimeSpan.FromSeconds(60)), "a frame did not end");

            Assert.True(Time.frameCount > frame + 100, $"{frame} -> {Time.frameCount}");
        }

        [Fact]
        public void TheSignUpLinkOpensThePortal()
        {
            UIJobs.TypedInput.Start();
            LogOutIfSignedIn();

            Assert.Contains("OpenURL: https://portal.example", Line("click sign-up-now"));
        }

        [Fact]
        public void TheGuestViewerLinkLeavesTheLoginPanel()
        {
            UIJobs.TypedInput.Start();
            LogOutIfSignedIn();

            Lines("click login-panel-continue-with-guest-viewer");

            Until(() => !LoginPanelDisplayed, "the login panel left");
        }

        [Fact]
        public void ClickingTheAutomaticCollaborationSwitchTurnsItOffAndOn()
        {
            SignInAlice();
            bool before = GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value;

            Lines("click auto-collab-toggle");
            Until(() => GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value != before, "the switch's setting applied");
            Lines("click auto-collab-toggle");
            Until(() => GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value == before, "the switch's setting back");
        }

        [Fact]
        public void ChoosingAFrameRateInItsDropdownAppliesIt()
        {
            SignInAlice();
            Lines("click settings-button", "click Settings");
            int rate = GlobalSettingsState.AppliedInstance.Display.TargetFrameRate.Value == 30 ? 90 : 30;

            Lines("click settings-display-target-frame-rate-dropdown", "click " + rate);
            Until(() => GlobalSettingsState.AppliedInstance.Display.TargetFrameRate.Value == rate, "the chosen rate applied");

            Assert.DoesNotContain("is not displayed", Show("settings-display-target-frame-rate-dropdown"));
            Assert.Contains(": " + rate, Show("settings-display-target-frame-rate-dropdown"));
            Lines("click settings-cancel-button");
        }

        [Fact]
        public void DraggingASpaceToTheTopOfTheReorderedListPostsTheNewOrder()
        {
            SignInBob();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            foreach (string name in new[] { "First " + tag, "Second " + tag })
            {
                ApiSession.RunWithMods(WelveNixMods.BasicLicense, async () =>
                {
                    await UserAPI.TempNewSpace();
                    UserAPI.TempNewSpaceMetaData.AvailableProjectItem.Name = name;
                    await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(UserAPI.TempNewSpaceMetaData);
                });
            }
            OpenProjectsList();
            Until(() => Show("projects-list").Split(tag).Length == 3, "both spaces listed");
            string last = AvailableProjects.List.Last(p => p.Name.EndsWith(tag)).Name;

            Lines("click available-projects-sort", "drag " + last + " 1", "click available-projects-sort");

            Assert.Equal(last, AvailableProjects.List[0].Name);
            Until(() => ApiSession.Run(WelveNixClientInterface.GetAvailableProjects)[0].Name == last, "the new order posted");
        }

        [Fact]
        public void TheOpenCollaborationPanelRefreshesTheSessionsOfTheSpace()
        {
            SpaceMetaData space = OpenSpace();
            Lines("click auto-collab-toggle");
            Until(() => !GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value, "automatic collaboration off");
            Lines("click collab-button");
            Assert.True(Displayed("collab-dropdown"));
            Wait(1.5); // the status tick's own refresh, on leaving the automatic session, is over
            var elsewhere = MelveNex.Tests.Collaboration.Collaboration.HostedElsewhere(space.SpaceId, "bob-device", 1);
            try
            {
                Until(() => MultiplayerAPI.AvailableSessions.Any(l => l.Id == elsewhere.Id), "the panel's refresh listing the session hosted elsewhere");
            }
            finally
            {
                LobbyService.Instance.DeleteLobbyAsync(elsewhere.Id).Wait();
                Lines("click collab-button", "click auto-collab-toggle");
                Until(() => GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value && !Displayed("collab-dropdown"), "the panel closed, automatic collaboration back on");
            }
        }

        [Fact]
        public void TheLiveSessionGuideWaitsForTheUserToCloseTheCollaborationPanel()
        {
            SignInAlice();
            if (Displayed("collab-dropdown")) Lines("click collab-button");

            Lines("click help-dropdown-button", "click Quick Guides", "click Live Session");
            Until(() => GuidesInterface.GuideIsActive && Displayed("collab-dropdown"), "the guide begun with the collaboration panel open");
            Wait(3);
            Assert.True(GuidesInterface.GuideIsActive);

            Lines("click collab-button");
            Until(() => !GuidesInterface.GuideIsActive, "the guide ended by the panel's closing");
        }
    }
}
