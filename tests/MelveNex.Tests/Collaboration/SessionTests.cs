using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.Core;
using MelveNex.Core.Data;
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
    /// settings call it after sign-in, on the in-process Lobby, Relay and Netcode stand-ins. The licence is the
    /// one sign-in gives (its LiveSession mod holds FEATURE_MULTIPLAYER and CollaborationSystem).
    /// </summary>
    public sealed class SessionTests : IDisposable
    {
        private readonly WelveNixMods _savedMods;
        private readonly bool _savedAutoCollab;

        public SessionTests()
        {
            _ = TestData.Folder;
            _savedMods = AppConfig.Mods[0];
            AppConfig.Mods[0] = WelveNixMods.FreeLicense;
            _savedAutoCollab = GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value;
        }

        /// <summary>The user picks sessions by hand: automatic collaboration is off in the settings.</summary>
        private static void ManualCollaboration()
        {
            GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value = false;
        }

        public void Dispose()
        {
            if (MultiplayerAPI.ConnectionStatus != MultiplayerConnectionStatus.Disconnected)
            {
                Task stop = MultiplayerAPI.Disconnect();
                RunUntil(() => stop.IsCompleted);
            }
            AppConfig.Mods[0] = _savedMods;
            GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value = _savedAutoCollab;
            Close();
        }

        private static void SignIn()
        {
            MultiplayerAPI.Setup();
            Assert.True(RunUntil(() => AuthenticationService.Instance.IsSignedIn && SessionManager.LocalAuthId != null));
        }

        private static bool InLobbyList(string lobbyId) =>
            LobbyService.Instance.QueryLobbiesAsync(new QueryLobbiesOptions { Count = 100 }).Result.Results.Any(l => l.Id == lobbyId);

        [Fact]
        public void JoiningASessionOfTheSpaceEntersItsLobbyAsAClientAndLeavesItOnStop()
        {
            var space = OpenSpace("Joined space");
            ManualCollaboration();
            SignIn();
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
            Assert.Equal(new[] { "bob-device" }, after.Players.Select(p => p.Id));
        }

    }
}
