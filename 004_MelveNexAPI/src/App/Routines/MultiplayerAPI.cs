/*
 * Facade over multiplayer. Session lifecycle calls (setup, refresh, create, disconnect, status) go
 * to SessionManager, while lobby selection, connection toggling and player lists go to
 * MultiplayerInterface. Properties read live state from these two and from the Netcode
 * NetworkManager singleton, so results change as the session changes.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Multiplayer;
using MelveNex.Modules.Multiplayer.ServerAllocation;
using Unity.Netcode;
using Unity.Services.Lobbies.Models;
using UnityEngine;

namespace MelveNex.API.App.Routines
{
    public static class MultiplayerAPI
    {
        public static string? CollabLabelText => MultiplayerInterface.CollabLabelText;

        public static MelveNexSpace? ConnectedSpace => MultiplayerInterface.ConnectedSpace;

        /// <summary>
        /// Each link in the chain (singleton, local client, player object) is dereferenced without
        /// a null check, so this needs a running NetworkManager with a spawned local player.
        /// </summary>
        public static GameObject LocalPlayerGameObject => NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;

        public static List<Action> ActionsOnDisableAutoCollab => SessionManager.ActionsOnDisableAutomaticCollab;

        /// <summary>
        /// Because the method is async void, callers cannot await the end of setup, and exceptions
        /// from SessionManager.Setup do not reach them.
        /// </summary>
        public static async void Setup()
        {
            await SessionManager.Setup();
        }

        public static List<Lobby> AvailableSessions => SessionManager.availableSessions;

        /// <summary>
        /// Set-only: the selection is pushed into MultiplayerInterface, and the selected lobby's
        /// players are read back through PlayersInSelectedLobby.
        /// </summary>
        public static Lobby SelectedLobby
        {
            set => MultiplayerInterface.SelectedLobby = value;
        }

        public static Lobby? ConnectedLobby => SessionManager.CurrentLobby;

        public static List<LobbyMember> PlayersInSelectedLobby => MultiplayerInterface.PlayersInSelectedLobby;


        public static void UpdatePlayersInSelectedLobby()
        {
            MultiplayerInterface.UpdatePlayersInSelectedLobby();
        }

        public static void RefreshSessions()
        {
            SessionManager.RefreshSessions();
        }

        public static void ToggleConnection(Lobby session)
        {
            MultiplayerInterface.ToggleConnection(session);
        }

        public static async Task CreateNewSession(string sessionName)
        {
            await SessionManager.CreateNewSession(sessionName);
        }

        public static void ConnectToSelectedOrHostNew(Lobby session, string sessionName = "No Name")
        {
            MultiplayerInterface.ConnectToSelectedOrHostNew(session, sessionName);
        }

        public static async Task Disconnect()
        {
            await SessionManager.Disconnect();
        }

        public static MultiplayerConnectionStatus ConnectionStatus => SessionManager.ConnectionStatus;

        public static void AllocateServer(string spaceId)
        {
            ServerAllocator.AllocateServer(spaceId);
        }

        public static void AllocateServer()
        {
            // The connected space wins over the selection. With no connection and a selected space
            // S, S's id is used. With neither, spaceId is null and no server is allocated.
            string? spaceId = ConnectedSpace?.SpaceId ?? GlobalSelector.LastSelectedSpace?.SpaceId;
            if(spaceId != null)
                MultiplayerInterface.AllocateServer(spaceId);
        }

        public static bool IsAuthenticated => SessionManager.IsAuthenticated();

        [Obsolete("Use same way for Annotations as for updates")]
        internal static void TriggerAnnotationActionOnAllClients()
        {
            // Nothing happens unless the session status is exactly Connected.
            if (ConnectionStatus != MultiplayerConnectionStatus.Connected) return;
            GameObject.FindWithTag("NetworkLogic");
        }
    }
}
