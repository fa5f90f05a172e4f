#if MULTIPLAYER_ENABLED
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Modules.Multiplayer.ServerAllocation;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using MelveNexContent = MelveNex.Core.Data.MelveNexContent;
using UnityEngine.SceneManagement;
using Player = Unity.Services.Lobbies.Models.Player;

namespace MelveNex.Modules.Multiplayer
{
    public static class MultiplayerInterface
    {
        public static readonly List<LobbyMember> PlayersInSelectedLobby = new();
        public static Lobby SelectedLobby;
        internal static string LocalAuthId => SessionManager.LocalAuthId;
        public static void UpdatePlayersInSelectedLobby()
        {
            if (SelectedLobby != null)
            {
                PlayersInSelectedLobby.Clear();
                foreach (Player player in SelectedLobby.Players)
                {
                    LobbyMember member = new LobbyMember();
                    ColorUtility.TryParseHtmlString(player.Data["PlayerColor"].Value, out member.playerColor);
                    member.playerName = player.Data["PlayerName"].Value;
                    member.playerDeviceType = player.Data["PlayerDeviceType"].Value;
                    PlayersInSelectedLobby.Add(member);
                }
            }
        }

        public static void ToggleConnection(Lobby session)
        {
            if (MelveNex.Core.GlobalAppState.GlobalSelector.LastSelectedSpace == null)
                return;

            if (IsConnected())
            {
                Disconnect();
            }
            else
            {
                ConnectToSelectedOrHostNew(session);
            }
        }

        public static async Task ConnectToSelectedOrHostNew(Lobby session, string sessionName = "No Name")
        {
            if (!MelveNex.Core.Data.AppConfig.AppliedMods.HasFlag(WelveNixMods.FEATURE_MULTIPLAYER))
                return;
            if (MelveNex.Core.GlobalAppState.GlobalSelector.LastSelectedSpace == null)
                return;
            if (IsConnected())
                return;

            if (session == null)
            {
                SessionManager.HostNewSession(MelveNex.Core.GlobalAppState.GlobalSelector.LastSelectedSpace.SpaceId, sessionName);
            }
            else
            {
                await SessionManager.JoinSession(session);
            }
        }

        private static async void Disconnect()
        {
            await SessionManager.Disconnect();
        }

        private static bool IsConnected() { return SessionManager.IsConnected; }

        public static void AllocateServer(string spaceId)
        {
            ServerAllocator.AllocateServer(spaceId);
        }

        public static MultiplayerConnectionStatus ConnectionStatus => SessionManager.ConnectionStatus;

        public static void SwitchAutomaticCollaboration(bool value)
        {
            MultiplayerState.SwitchAutomaticCollaboration(value);
        }

        public static MelveNexContent.MelveNexSpace ConnectedSpace => MultiplayerState.ConnectedSpace;

        internal static Lobby ConnectedLobby => SessionManager.CurrentLobby;

        public static string CollabLabelText => MultiplayerState.CollabLabelText;
    }
}
#endif
