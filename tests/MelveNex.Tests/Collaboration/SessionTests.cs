/*
 * Runs live collaboration through MultiplayerAPI after the test user's sign-in, the UGS sign-in
 * and a mods apply. The tests host a new session for the open space, join a lobby another device
 * hosts, and let automatic collaboration choose a lobby. Each test opens a space, switches
 * automatic collaboration off and signs in, then checks the lobby data, Netcode roles, relay data
 * and status label. Waits go through RunUntil, whose false result the asserts treat as a timeout.
 * Dispose switches automatic collaboration off, disconnects if still connected, and then calls
 * Close.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.App.Routines.Settings;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Multiplayer;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Xunit;
using static MelveNex.Tests.Collaboration.Collaboration;

namespace MelveNex.Tests.Collaboration
{
    /// <summary>
    /// Live collaboration sessions (jobs 44, 45) through MultiplayerAPI, as the collaboration menu and the
    /// settings call it after sign-in, on the in-process Lobby, Relay and Netcode stand-ins.
    /// </summary>
    public sealed class SessionTests : IDisposable
    {
        public SessionTests()
        {
            // The value is discarded; only the evaluation of TestData.Folder matters here.
            _ = TestData.Folder;
        }

        /// <summary>
        /// Switches automatic collaboration as the user does, with the quick-action switch, until the settings'
        /// auto-apply has applied it (the program re-applies the switch's value over any other write).
        /// </summary>
        private static void AutomaticCollaboration(bool on)
        {
            // Each pass writes the toggle again and succeeds only when the applied setting equals
            // it and SettingsAPI is not mid-apply, so the caller continues on a settled value. The
            // assert fails if RunUntil gives up.
            Assert.True(RunUntil(() =>
            {
                UIToolkitElements.AutomaticCollabToggle.Toggle.value = on;
                return GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value == on && !SettingsAPI.Applying;
            }));
        }

        public void Dispose()
        {
            // Automatic collaboration goes off first, because the last test shows that with it on
            // the program connects to an open lobby of the space by itself.
            AutomaticCollaboration(false);
            if (MultiplayerAPI.ConnectionStatus != MultiplayerConnectionStatus.Disconnected)
            {
                Task stop = MultiplayerAPI.Disconnect();
                // Disconnect is asynchronous, so its task is waited on before Close.
                RunUntil(() => stop.IsCompleted);
            }
            Close();
        }

        /// <summary>
        /// Alice signs in and, as the login's OnLogin does, the UGS sign-in runs and the mods are applied: the
        /// free licence's (its LiveSession mod holds FEATURE_MULTIPLAYER and CollaborationSystem).
        /// </summary>
        private static void SignIn()
        {
            Client.Session.SignInAlice();
            MultiplayerAPI.Setup();
            ModsAPI.ApplyMods();
            // The UGS sign-in completes asynchronously, so both the service flag and the session's
            // local auth id must be set before a test goes on.
            Assert.True(RunUntil(() => AuthenticationService.Instance.IsSignedIn && SessionManager.LocalAuthId != null));
        }

        private static bool InLobbyList(string lobbyId) =>
            LobbyService.Instance.QueryLobbiesAsync(new QueryLobbiesOptions { Count = 100 }).Result.Results.Any(l => l.Id == lobbyId);

        [Fact]
        public void HostingASessionForTheOpenSpacePublishesItsLobbyListsItAndStopsIt()
        {
            var space = OpenSpace("Hosted space");
            AutomaticCollaboration(false);
            SignIn();

            // No lobby is passed, so a new one is hosted under the name Review.
            MultiplayerAPI.ConnectToSelectedOrHostNew(null, "Review");
            Assert.True(RunUntil(() => MultiplayerAPI.ConnectionStatus == MultiplayerConnectionStatus.Connected),
                string.Join("\n", MelveNex.Tests.Start.StartedProgram.Exceptions));

            Lobby lobby = MultiplayerAPI.ConnectedLobby;
            Assert.Equal(space.SpaceId, lobby.Data["MelveNexSpaceID"].Value);
            Assert.Equal("Review", lobby.Data["MelveNexLobbyName"].Value);
            // Rank holds the decimal string of the player id's hash code.
            Assert.Equal(AuthenticationService.Instance.PlayerId.GetHashCode().ToString(), lobby.Data["Rank"].Value);
            // The lobby's name is the relay join code others join with.
            Assert.NotNull(RelayService.Instance.JoinAllocationAsync(lobby.Name).Result);
            Assert.True(NetworkManager.Singleton.IsHost);
            Assert.True(NetworkManager.Singleton.GetComponent<UnityTransport>().RelayServerData.IsHost);
            Assert.Equal("Hosting a P2P Live Session", MultiplayerAPI.CollabLabelText);
            Assert.Same(space, MultiplayerAPI.ConnectedSpace);

            // As the open collaboration menu does on its polling ticks (a query waits 2 s after the last one).
            Assert.True(RunUntil(() =>
            {
                MultiplayerAPI.RefreshSessions();
                return MultiplayerAPI.AvailableSessions.Any(l => l.Id == lobby.Id);
            }));

            Task stop = MultiplayerAPI.Disconnect();
            Assert.True(RunUntil(() => stop.IsCompleted));
            Assert.Null(stop.Exception);
            // After the stop, the Netcode manager no longer listens and the hosted lobby no longer
            // appears in the query.
            Assert.False(NetworkManager.Singleton.IsListening);
            Assert.False(InLobbyList(lobby.Id));
            Assert.Equal("Not Connected", MultiplayerAPI.CollabLabelText);
        }

        [Fact]
        public void JoiningASessionOfTheSpaceEntersItsLobbyAsAClientAndLeavesItOnStop()
        {
            var space = OpenSpace("Joined space");
            AutomaticCollaboration(false);
            SignIn();
            // A lobby of the same space hosted by another device, which the test joins.
            Lobby elsewhere = HostedElsewhere(space.SpaceId, "bob-device", 100);

            MultiplayerAPI.ConnectToSelectedOrHostNew(elsewhere);
            Assert.True(RunUntil(() => MultiplayerAPI.ConnectionStatus == MultiplayerConnectionStatus.Connected));

            Assert.Equal(elsewhere.Id, MultiplayerAPI.ConnectedLobby.Id);
            Assert.Contains(MultiplayerAPI.ConnectedLobby.Players, p => p.Id == AuthenticationService.Instance.PlayerId);
            Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
            Assert.False(NetworkManager.Singleton.GetComponent<UnityTransport>().RelayServerData.IsHost);
            Assert.Equal("Connected to a P2P Session", MultiplayerAPI.CollabLabelText);
            Assert.Same(space, MultiplayerAPI.ConnectedSpace);

            Task stop = MultiplayerAPI.Disconnect();
            Assert.True(RunUntil(() => stop.IsCompleted));
            Lobby after = LobbyService.Instance.GetLobbyAsync(elsewhere.Id).Result;
            // Leaving takes out only this player; the lobby remains, with bob-device as its sole
            // player.
            Assert.Equal(new[] { "bob-device" }, after.Players.Select(p => p.Id));
        }

        [Fact]
        public void AutomaticCollaborationJoinsTheOpenLobbyOfTheSpaceAndLeavesWhenSwitchedOff()
        {
            var space = OpenSpace("Automatic space");
            AutomaticCollaboration(false);
            SignIn();
            // Three lobbies are set up. One belongs to the space but takes a single player and
            // already holds its host, and one belongs to a different space id. Only the open lobby
            // of this space is a valid choice.
            HostedElsewhere(space.SpaceId, "full-device", 900, maxPlayers: 1);
            Lobby open = HostedElsewhere(space.SpaceId, "bob-device", 500);
            HostedElsewhere(Guid.NewGuid().ToString(), "other-space-device", 800);

            AutomaticCollaboration(true);
            Assert.True(RunUntil(() => MultiplayerAPI.ConnectionStatus == MultiplayerConnectionStatus.Connected));
            // Automatic collaboration joined the open lobby and passed over the full one and the
            // other space's lobby.
            Assert.Equal(open.Id, MultiplayerAPI.ConnectedLobby.Id);

            AutomaticCollaboration(false);
            // Switching automatic collaboration off must both disconnect and clear the connected
            // lobby.
            Assert.True(RunUntil(() => MultiplayerAPI.ConnectionStatus == MultiplayerConnectionStatus.Disconnected
                                       && MultiplayerAPI.ConnectedLobby == null));
            // This player must also be gone from the lobby's player list on the service.
            Assert.DoesNotContain(LobbyService.Instance.GetLobbyAsync(open.Id).Result.Players,
                p => p.Id == AuthenticationService.Instance.PlayerId);
        }
    }
}
