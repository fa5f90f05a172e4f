/*
 * Runs multiplayer sessions by tying Unity authentication, Relay allocations, lobbies and the
 * Netcode NetworkManager together in one static class. Setup signs in and subscribes to transport
 * failures. Hosting, dedicated serving and joining each get Relay data first, then create or join
 * a lobby, then configure the transport and start Netcode, in that order. Disconnect undoes this
 * according to the local role. The automatic collaboration loop polls ranked lobbies and lets
 * DecideOnCollabAction host, join, switch or time out, all through shared static fields such as
 * CurrentLobby, availableSessions and the connecting and disconnecting flags.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Helpers;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.Routines;
using MelveNex.Modules.Multiplayer.Relay;
using MelveNex.Modules.Multiplayer.LobbyFunctions;
using MelveNex.Modules.Multiplayer.ServerAllocation;
using WelveNia.Container.Advanced;
using Newtonsoft.Json;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MelveNex.Modules.Multiplayer
{
    public static class SessionManager
    {
        /// <summary>
        /// Callbacks run in list order when a host or server gets a transport failure, before the
        /// failure popup appears; nothing in this class clears the list.
        /// </summary>
        public static readonly List<Action> ActionsOnDisableAutomaticCollab = new List<Action>();

        /// <summary>
        /// Read from the authentication service after Setup's sign-in attempt, so it is read even
        /// when that attempt threw and was only logged.
        /// </summary>
        public static string LocalAuthId;

        private static LobbyManagerComponent _lobbyManagerComponent;
        /// <summary>
        /// Replaced as a whole by each query that actually runs; DecideOnCollabAction treats
        /// element 0 as the lobby to join or switch to.
        /// </summary>
        public static readonly List<Lobby> availableSessions = new List<Lobby>();
        /// <summary>
        /// Set by hosting and joining, refreshed every automatic round while connected, and cleared
        /// at the end of Disconnect's NetworkManager path.
        /// </summary>
        public static Lobby CurrentLobby;
        /// <summary>
        /// Relay capacity for sessions hosted by a player; dedicated server sessions use the larger
        /// value below.
        /// </summary>
        public static int maxPlayers = 10;
        public static int maxPlayersDedicatedServer = 25;

        /// <summary>
        /// Set when a connect starts; the ConnectionStatus getter clears it once Netcode reports a
        /// connection.
        /// </summary>
        private static bool _tryingToConnect;
        private static bool _tryingToDisconnect;
        /// <summary>
        /// Marks when the current connecting phase began: JoinSession sets it, and
        /// DecideOnCollabAction keeps moving it to now while the status is not Connecting.
        /// </summary>
        private static float _tryingConnectTime;
        /// <summary>
        /// Seconds a connecting phase may last before the automatic loop calls Disconnect.
        /// </summary>
        private static readonly float _tryingToConnectTimeout = 6;
        /// <summary>
        /// Both query methods share this timestamp, so they throttle each other: a ranked query at
        /// t=10 makes QuerySessions skip until t=12.
        /// </summary>
        private static float _lastLobbyUpdateTime;
        private static CancellationTokenSource _cancellationTokenSource;
        private static bool _isRunning = false;
        /// <summary>
        /// Guards _isRunning and _cancellationTokenSource against overlapping starts of the
        /// automatic loop.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Does nothing while the application is quitting. It dereferences NetworkManager.Singleton
        /// to subscribe, so a NetworkManager has to exist when this runs.
        /// </summary>
        public static async Task Setup()
        {
            if (UnityApplication.Quitting)
                return;

            await UnityServices.InitializeAsync();

            try
            {
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
            }
            catch (AuthenticationException)
            {
                Debug.Log("Something went wrong with the authentication.");
            }

            LocalAuthId = AuthenticationService.Instance.PlayerId;

            NetworkManager.Singleton.OnTransportFailure += DisconnectOnError;
        }

        /// <summary>
        /// Ignored while a disconnect is in progress. A host or server keeps running but runs the
        /// collaboration-disable callbacks and shows a popup; a client starts Disconnect without
        /// awaiting it and logs right away.
        /// </summary>
        private static async void DisconnectOnError()
        {
            if (_tryingToDisconnect)
                return;

            if (NetworkManager.Singleton.IsServer || NetworkManager.Singleton.IsHost)
            {
                foreach (Action action in ActionsOnDisableAutomaticCollab) action();

                new PopupFloatingWindow("Collaboration Connection Failed",
                    "Could not establish collaboration connection. It is likely that your Firewall prevents incoming UDP traffic." +
                    Environment.NewLine +
                    "Make sure that UDP ports 5000-6000 are open." +
                    Environment.NewLine +
                    "Collaboration is deactivated for now.",
                    "OK");
            }
            else
            {
                Disconnect();
                UserLog.AddMessage(
                    "Could not establish collaboration connection. Please check your firewall.");
            }
        }

        /// <summary>
        /// Looks the component up on the NetworkManager's object and caches it once found; it
        /// yields null when there is no NetworkManager, and callers use the result directly.
        /// </summary>
        private static LobbyManagerComponent LobbyManagerComponent
        {
            get
            {
                if (_lobbyManagerComponent == null 
                    && NetworkManager.Singleton != null 
                    && NetworkManager.Singleton.gameObject != null)
                {
                    _lobbyManagerComponent = NetworkManager.Singleton.gameObject
                        .GetComponent<LobbyManagerComponent>();
                }

                return _lobbyManagerComponent;
            }
        }

        public static Player LocalPlayer => LobbyManagerComponent.LocalPlayer;

        /// <summary>
        /// Checked in priority order Connected, Disconnecting, Connecting, Disconnected. Reading it
        /// has side effects: a connected state clears _tryingToConnect, so callers that read it
        /// several times can see the flags change between reads.
        /// </summary>
        public static MultiplayerConnectionStatus ConnectionStatus
        {
            get
            {
                if (IsConnected)
                {
                    _tryingToConnect = false;
                    return MultiplayerConnectionStatus.Connected;
                }

                if (_tryingToDisconnect)
                    return MultiplayerConnectionStatus.Disconnecting;

                if (_tryingToConnect)
                    return MultiplayerConnectionStatus.Connecting;

                if (_tryingToDisconnect || !IsConnected)
                {
                    _tryingToDisconnect = false;
                    return MultiplayerConnectionStatus.Disconnected;
                }

                return MultiplayerConnectionStatus.Disconnected;
            }
        }
        
        /// <summary>
        /// A host counts through IsServer; with no NetworkManager both null-conditional checks fall
        /// back to false.
        /// </summary>
        internal static bool IsConnected
        {
            get
            {
                NetworkManager networkManager = NetworkManager.Singleton;
                if ((networkManager?.IsConnectedClient ?? false) || (networkManager?.IsServer ?? false))
                    return true;

                return false;
            }
        }

        public static bool IsAuthenticated()
        {
            return AuthenticationService.Instance.IsSignedIn;
        }

        /// <summary>
        /// Relay is allocated first because the lobby stores RelayManager's join code and
        /// allocation id, and the transport needs the Relay data before StartServer.
        /// </summary>
        public static async void StartDedicatedServerSession(string projectID, string sessionName,
            MelveNexSpace serverSpace)
        {
            _tryingToConnect = true;

            RelayServerData relayServerData =
                await RelayManager.HostRelay(maxPlayersDedicatedServer);
            
            CurrentLobby =
                await LobbyManagerComponent.CreateDedicatedServerLobbyWithHeartbeatAsync(
                    RelayManager.RelayJoinCode,
                    projectID,
                    sessionName,
                    maxPlayersDedicatedServer,
                    RelayManager.RelayAllocationId);
            
            ConfigureTransport(relayServerData);
            NetworkManager.Singleton.StartServer();

            MultiplayerState.ConnectedSpace = serverSpace;
        }

        /// <summary>
        /// Signs in if needed, then runs the same Relay, lobby, transport and start order as the
        /// dedicated path. The connected space depends on the AutoCollab setting; CreateNewSession
        /// then sets it to the last selected space anyway.
        /// </summary>
        internal static async Task HostNewSession(string projectID, string sessionName)
        {
            _tryingToConnect = true;

            if (!AuthenticationService.Instance.IsSignedIn)
                await AuthenticationService.Instance.SignInAnonymouslyAsync();

            RelayServerData relayServerData =
                await RelayManager.HostRelay(maxPlayers);

            CurrentLobby =
                await LobbyManagerComponent.CreateLobbyWithHeartbeatAsync(
                    RelayManager.RelayJoinCode,
                    projectID,
                    sessionName,
                    RelayManager.RelayAllocationId);

            ConfigureTransport(relayServerData);
            NetworkManager.Singleton.StartHost();
            MultiplayerState.ConnectedSpace =
                GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value
                    ? MultiplayerState.AutoCollabSpace
                    : GlobalSelector.LastSelectedSpace;
        }

        /// <summary>
        /// Must be called before StartServer, StartHost or StartClient so the transport uses the
        /// Relay allocation.
        /// </summary>
        private static void ConfigureTransport(RelayServerData relayData)
        {
            NetworkManager.Singleton.gameObject.GetComponent<UnityTransport>()
                .SetRelayServerData(relayData);
        }

        /// <summary>
        /// The flag makes ConnectionStatus report Disconnecting and makes DisconnectOnError ignore
        /// failures while this runs.
        /// </summary>
        public static async Task Disconnect()
        {
            _tryingToDisconnect = true;

            NetworkManager networkManager = NetworkManager.Singleton;

            // With no NetworkManager only the lobby is left and deleted, and the method returns
            // before the flags and CurrentLobby are reset.
            if (networkManager == null)
            {
                if (CurrentLobby == null)
                    return;

                await LobbyManagerComponent.LeaveLobby(CurrentLobby.Id);
                await LobbyManagerComponent.DeleteLobby(CurrentLobby.Id);

                Debug.Log("tidied up Lobbies");
                return;
            }

            // Host and server shut down Netcode, stop the lobby component's coroutines and delete
            // the lobby; a client only shuts down and leaves it.
            if (networkManager.IsHost)
            {
                Debug.Log("disconnecting Host");
                networkManager.Shutdown();
                LobbyManagerComponent.StopAllCoroutines();
                await LobbyManagerComponent.DeleteLobby(CurrentLobby.Id);
            }
            else if (networkManager.IsServer)
            {
                Debug.Log("disconnecting Server");
                networkManager.Shutdown();
                LobbyManagerComponent.StopAllCoroutines();
                await LobbyManagerComponent.DeleteLobby(CurrentLobby.Id);
            }
            else if (networkManager.IsClient)
            {
                Debug.Log("disconnecting Client");
                networkManager.Shutdown();
                await LobbyManagerComponent.LeaveLobby(CurrentLobby.Id);
            }

            CurrentLobby = null;
            // No session, no connected space: a later allocation goes to the last selected space, if any.
            MultiplayerState.ConnectedSpace = null;
            _tryingToDisconnect = false;
            _tryingToConnect = false;
            Debug.Log("Multiplayer Disconnected");
        }

        /// <summary>
        /// The lobby's Name is passed to Relay as the join code. The start time recorded here is
        /// what the automatic loop's connect timeout measures against.
        /// </summary>
        internal static async Task JoinSession(Lobby session)
        {
            _tryingToConnect = true;
            _tryingConnectTime = Time.time;

            if (!AuthenticationService.Instance.IsSignedIn)
                await AuthenticationService.Instance.SignInAnonymouslyAsync();
			
            RelayServerData relayJoinData = await RelayManager.JoinRelay(session.Name);

            CurrentLobby =
                await LobbyManagerComponent.JoinLobby(session,
                    RelayManager.RelayAllocationId);
            Debug.Log("JoinCode is: " + session.Name);

            ConfigureTransport(relayJoinData);
            NetworkManager.Singleton.StartClient();
            MultiplayerState.ConnectedSpace =
                GlobalSettingsState.AppliedInstance.Collab.AutoCollab.Value
                    ? MultiplayerState.AutoCollabSpace
                    : GlobalSelector.LastSelectedSpace;
        }

        /// <summary>
        /// Returns false when skipped by the two-second throttle, leaving availableSessions as it
        /// was; otherwise replaces it with the query results for the space.
        /// </summary>
        private static async Task<bool> QuerySessions(string spaceID) 
        {
            if (Time.time - _lastLobbyUpdateTime < 2)
                return false;

            _lastLobbyUpdateTime = Time.time;

            QueryResponse response = await LobbyManagerComponent.QueryLobbies(spaceID);

            availableSessions.Clear();

            if (response.Results.Count > 0)
                availableSessions.AddRange(response.Results);

            return true;
        }

        /// <summary>
        /// Does nothing without a selected space; the query result is not reported to the caller.
        /// </summary>
        public static async void RefreshSessions() {
	        if (GlobalSelector.LastSelectedSpace == null)
		        return;

	        await QuerySessions(GlobalSelector.LastSelectedSpace.SpaceId);
        }

        /// <summary>
        /// Does nothing without a selected space or while already connected.
        /// </summary>
        public static async Task CreateNewSession(string sessionName)
        {
            if (GlobalSelector.LastSelectedSpace == null)
                return;

            if (IsConnected)
                return;

            await HostNewSession(GlobalSelector.LastSelectedSpace.SpaceId, sessionName);

            MultiplayerState.ConnectedSpace = GlobalSelector.LastSelectedSpace;
            RefreshSessions();
        }

        /// <summary>
        /// Each round it checks that automatic collaboration and the collaboration mod are still
        /// enabled, waits 600 ms, and, if a space is ready and the ranked query ran, lets
        /// DecideOnCollabAction act on the results.
        /// </summary>
        public static async Task StartAutomaticCollaboration()
        {
            CancellationTokenSource ownSource;
            lock (_lock)
            {
                // A second start cancels the loop already running, so at most one automatic loop
                // keeps going; only the loop owning the current source sets _isRunning to false.
                if (_isRunning)
                    _cancellationTokenSource.Cancel();
                _cancellationTokenSource = new CancellationTokenSource();
                ownSource = _cancellationTokenSource;
                _isRunning = true;
            }

            const int delay = 600;
            // The token is read from the source this loop created, so a concurrent start cannot
            // make this loop watch a newer token.
            CancellationToken ct = ownSource.Token;

            Debug.Log("Starting automatic mode now");
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    if (!MultiplayerState.AutomaticCollabEnabled
                        || !AppConfig.AppliedMods.HasFlag(WelveNixMods.CollaborationSystem))
                        break;

                    // Cancelling the token interrupts this delay with TaskCanceledException, which
                    // the catch below turns into a log message.
                    await Task.Delay(delay, ct);

                    if (await CollabSpaceReady()) 
                        if (await QueryOpenLobbiesByRank(MultiplayerState.AutoCollabSpace.SpaceId))
                            await DecideOnCollabAction(availableSessions);

                    await Task.Yield();
                }
            }
            catch (TaskCanceledException)
            {
                Debug.Log("Automatic Collab cancelled with cancellation token");
            }
            finally
            {
                // Leaves the session when the loop ends because automatic collaboration was
                // switched off, but not when it ends through cancellation alone while still
                // enabled.
                if (!MultiplayerState.AutomaticCollabEnabled)
                    await Disconnect();

                lock (_lock)
                {
                    if (_cancellationTokenSource == ownSource)
                        _isRunning = false;
                }
            }
        }

        /// <summary>
        /// Falls back to the last selected space when no automatic space is set. A removed space
        /// ends the session and clears the automatic space, so the next round picks again.
        /// </summary>
        private static async Task<bool> CollabSpaceReady()
        {
            if (MultiplayerState.AutoCollabSpace == null)
            {
                if (GlobalSelector.LastSelectedSpace == null)
                    return false;

                MultiplayerState.AutoCollabSpace = GlobalSelector.LastSelectedSpace;
            }

            if (MultiplayerState.AutoCollabSpace.HasBeenRemoved)
            {
                await Disconnect();
                MultiplayerState.AutoCollabSpace = null;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Cancels the running loop and disconnects; the loop's finally block may call Disconnect
        /// as well.
        /// </summary>
        public static async void CancelAutomaticCollaboration()
        {
            _cancellationTokenSource?.Cancel();
            await Disconnect();
        }

        /// <summary>
        /// Throttled to one run per 1.48 s through the shared timestamp. A null response is treated
        /// as a lost lobby service: any connection is dropped and the round reports false.
        /// </summary>
        private static async Task<bool> QueryOpenLobbiesByRank(string spaceID)
        {
            if (Time.time - _lastLobbyUpdateTime < 1.48f)
                return false;

            _lastLobbyUpdateTime = Time.time;

            QueryResponse response = await LobbyManagerComponent.QueryOpenLobbiesByRank(spaceID);

            if (response == null)
            {
                if (IsConnected)
                    await Disconnect();
                return false;
            }

            availableSessions.Clear();

            if (response.Results.Count > 0)
                availableSessions.AddRange(response.Results);

            return true;
        }

        /// <summary>
        /// Chooses one action per round from the current status: refresh and maybe switch when
        /// connected, host or join when disconnected, give up after the timeout when connecting.
        /// </summary>
        private static async Task DecideOnCollabAction(List<Lobby> lobbies)
        {
            if (ConnectionStatus != MultiplayerConnectionStatus.Connecting)
                _tryingConnectTime = Time.time;
            if (ConnectionStatus == MultiplayerConnectionStatus.Connected)
            {
                try
                {
                    // Any failure to refresh the lobby is handled like a transport failure.
                    CurrentLobby = await Unity.Services.Lobbies.LobbyService.Instance.GetLobbyAsync(CurrentLobby.Id);
                }
                catch (Exception)
                {
                    DisconnectOnError();
                    return;
                }
                OtherVolatileState.IamNotAlone = CurrentLobby.Players.Count > 1;
                if (OtherVolatileState.IamNotAlone)
                {
                    // A server is allocated only when the lobby's Rank differs from int.MaxValue,
                    // at least 30 s have passed since the last allocation, and the server mod is
                    // enabled.
                    if (CurrentLobby.Data["Rank"].Value != int.MaxValue.ToString() &&
                        Time.time - MultiplayerState.LastServerAllocationTime > 30 && AppConfig.AppliedMods.HasFlag(WelveNixMods.MultiplayerServer))
                    {
                        UserLog.AddMessage("Spawning a Server now");
                        ServerAllocator.AllocateServer(MultiplayerState.AutoCollabSpace.SpaceId);
                        MultiplayerState.LastServerAllocationTime = Time.time;
                    }
                }

                // A host moves to the first listed lobby when that lobby's Rank exceeds the hash
                // code of its own player id; for example, a Rank of 500 against a hash of 200
                // makes it disconnect and join.
                if (NetworkManager.Singleton.IsHost 
                    && lobbies.Count > 0 
                    && int.Parse(lobbies[0].Data["Rank"].Value) > AuthenticationService.Instance.PlayerId.GetHashCode())
                {
                    UserLog.AddMessage("Switching to another collaboration session");

                    await Disconnect();
                    await JoinSession(lobbies[0]);
                }
            }
            else
            if (ConnectionStatus == MultiplayerConnectionStatus.Disconnected)
            {
                // With no open lobby this client hosts one; otherwise it joins the first result.
                if (lobbies.Count == 0)
                {
                    UserLog.AddMessage("Hosting a new collaboration session");
                    await CreateNewSession("Automatic Session");
                }
                else
                {
                    UserLog.AddMessage("Joining an existing collaboration session");
                    await JoinSession(lobbies[0]);
                }

                OtherVolatileState.IamNotAlone = false;
            }
            else // we are trying connect for some time, but failing
            if (ConnectionStatus == MultiplayerConnectionStatus.Connecting)
                if (Time.time - _tryingConnectTime > _tryingToConnectTimeout)
                {
                    //time is not reset because we want to be able to reliably call this function again later,
                    //even if we haven't finished disconnecting yet
                    await Disconnect();
                }
        }
	}
}
