using System;
using System.Collections.Generic;
using System.Threading;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Multiplayer.LobbyFunctions;
using MelveNex.Player;
using MelveNex.Tests.Start;
using Unity.Netcode;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine.StandIn;

namespace MelveNex.Tests.Collaboration
{
    /// <summary>
    /// The started program with a space open (selected), and what the collaboration tests share: frames run
    /// until a condition holds, and a session hosted by another device of the same space.
    /// </summary>
    public static class Collaboration
    {
        private static SynchronizationContext _previous;

        /// <summary>
        /// The started program, its NetworkLogic object ready, a new space opened and selected; the test's thread
        /// is the program's main thread until Close puts its own context back.
        /// </summary>
        public static MelveNexSpace OpenSpace(string name)
        {
            _previous = SynchronizationContext.Current;
            _ = StartedProgram.MelveNexObject;
            PlayerLoop.Install();
            // Seconds of game time per frame: the lobby queries wait 1.5-2 s of game time between calls.
            PlayerLoop.FrameDeltaTime = 0.5f;
            var network = NetworkManager.Singleton.gameObject;
            // The scene's NetworkLogic object carries the LobbyManagerComponent that SessionManager looks up on it.
            if (network.GetComponent<LobbyManagerComponent>() == null) network.AddComponent<LobbyManagerComponent>();

            var item = new AvailableProjectItem(name, Guid.NewGuid().ToString(), "alice@melvenex.test", "alice@melvenex.test", DateTime.UtcNow.ToString("o"));
            var space = new MelveNexSpace(new SpaceMetaData(item));
            MelveNex.AppState.MelveNexHierarchy.UserSpace.Contents.Add(space);
            GlobalSelector.SelectedContent = space;
            return space;
        }

        public static void Close()
        {
            PlayerLoop.FrameDeltaTime = 1f / 60f;
            SynchronizationContext.SetSynchronizationContext(_previous);
        }

        /// <summary>Runs frames until the condition holds (at most ten seconds).</summary>
        public static bool RunUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) return false;
                Program.RunFrames(1);
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>A session of the space hosted on another device: its relay allocation and its lobby.</summary>
        public static Lobby HostedElsewhere(string spaceId, string playerId, int rank, int maxPlayers = 10)
        {
            var allocation = RelayService.Instance.CreateAllocationAsync(maxPlayers).Result;
            string joinCode = RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId).Result;
            var options = new CreateLobbyOptions
            {
                Data = new Dictionary<string, DataObject>
                {
                    { "MelveNexSpaceID", new DataObject(DataObject.VisibilityOptions.Public, spaceId, DataObject.IndexOptions.S1) },
                    { "MelveNexLobbyName", new DataObject(DataObject.VisibilityOptions.Public, "Elsewhere", DataObject.IndexOptions.S2) },
                    { "Rank", new DataObject(DataObject.VisibilityOptions.Public, rank.ToString(), DataObject.IndexOptions.N1) },
                },
                Player = new Unity.Services.Lobbies.Models.Player(playerId, null, new Dictionary<string, PlayerDataObject>
                {
                    { "PlayerName", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, playerId) },
                    { "PlayerDeviceType", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, "Desktop") },
                    { "PlayerColor", new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, "#FF0000FF") },
                }, allocation.AllocationId.ToString()),
            };
            return LobbyService.Instance.CreateLobbyAsync(joinCode, maxPlayers, options).Result;
        }
    }
}
