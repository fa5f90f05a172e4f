/*
 * Wraps the Unity Lobby service for lobbies grouped by a space ID, which is stored in the indexed
 * S1 field. It queries those lobbies, creates them tagged with space ID, name and a numeric rank
 * in N1, and joins, leaves or deletes them. A created lobby is kept alive by a coroutine that
 * pings the service every 15 real-time seconds. PlayerOptions builds the local member entry for
 * every create and join and writes it into the static LocalPlayer. One heartbeat handle is shared,
 * so DeleteLobby stops whichever heartbeat was started last on this component.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.PrimalAppState;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer.LobbyFunctions
{
    public class LobbyManagerComponent : MonoBehaviour
    {
        private readonly ConcurrentQueue<string> createdLobbyIds = new ConcurrentQueue<string>();
        /// <summary>
        /// The last Player built by PlayerOptions, replaced on every create or join call; it is
        /// static, so all instances of this component share it.
        /// </summary>
        public static Player LocalPlayer;
        /// <summary>
        /// Holds only the most recent heartbeat; creating a second lobby on the same component
        /// replaces the handle.
        /// </summary>
        private Coroutine _heartBeatCoroutine;
        

        /// <summary>
        /// Returns up to 20 lobbies whose S1 index equals spaceID, newest first, full lobbies
        /// included. Any exception yields null, logged as a warning for service errors and as an
        /// error otherwise, so callers must null-check.
        /// </summary>
        public static async Task<QueryResponse> QueryLobbies(string spaceID)
        {
            // S1 matches the index that both create methods put on the MelveNexSpaceID data entry.
            List<QueryFilter> lFilters = new List<QueryFilter>()
            {
                new QueryFilter(
                    field: QueryFilter.FieldOptions.S1,
                    op: QueryFilter.OpOptions.EQ,
                    value: spaceID)
            };
            
            try
            {
                QueryLobbiesOptions queryLobbiesOptions = new QueryLobbiesOptions
                {
                    Count = 20,
                    Filters = lFilters,
                    Order = new List<QueryOrder>
                    {
                        new QueryOrder(
                            asc: false,
                            field: QueryOrder.FieldOptions.Created)
                    }
                };
                QueryResponse queryResponse = await LobbyService.Instance.QueryLobbiesAsync(queryLobbiesOptions);
                return queryResponse;
            }
            catch (Exception ex)
            {
                if (ex is LobbyServiceException)
                {
                    Debug.LogWarning(ex);
                    return null;
                }
                else
                {
                    Debug.LogError("Error querying lobbies: " + ex);
                    return null;    
                }
            }
        }

        /// <summary>
        /// Returns up to 20 lobbies in the space that still have a free slot, sorted by N1 rank
        /// descending. Dedicated-server lobbies, ranked Int32.MaxValue, therefore come first. Only
        /// LobbyServiceException is caught here, so other exceptions reach the awaiting caller,
        /// unlike in QueryLobbies.
        /// </summary>
        public static async Task<QueryResponse> QueryOpenLobbiesByRank(string spaceID)
        {
            // AvailableSlots greater than 0 drops full lobbies from the results.
            List<QueryFilter> lFilters = new List<QueryFilter>()
            {
                new QueryFilter(
                    field: QueryFilter.FieldOptions.S1,
                    op: QueryFilter.OpOptions.EQ,
                    value: spaceID),
                new QueryFilter(
                    field: QueryFilter.FieldOptions.AvailableSlots,
                    op: QueryFilter.OpOptions.GT,
                    value: "0")
            };

            try
            {
                // SampleResults false asks for the matching lobbies in the given order rather than
                // a random sample of them.
                QueryLobbiesOptions queryLobbiesOptions = new QueryLobbiesOptions
                {
                    Count = 20,
                    SampleResults = false,
                    Filters = lFilters,

                    Order = new List<QueryOrder>
                    {
                        new QueryOrder(
                            asc: false,
                            field: QueryOrder.FieldOptions.N1),
                    }
                };
                QueryResponse queryResponse = await LobbyService.Instance.QueryLobbiesAsync(queryLobbiesOptions);

                List<Lobby> results = queryResponse.Results;
 
                return queryResponse;
            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
                return null;
            }
        }

        /// <summary>
        /// Joins by lobby id with this player's data and allocation id. If the signed-in player is
        /// already listed, it leaves the lobby first. Returns null when the join raises a service
        /// error.
        /// </summary>
        public async Task<Lobby> JoinLobby(Lobby lobbyToJoin, string allocationId)
        {
            // PlayerOptions runs before the membership check and the join, so LocalPlayer is
            // replaced even when the join later fails.
            var options = new JoinLobbyByIdOptions
            {
                Player = this.PlayerOptions(allocationId)
            };
            
            // Compares by player id, since LocalPlayer is the last object built by PlayerOptions
            // and never equals the instance the service returned.
            if (lobbyToJoin.Players.Exists(p => p.Id == AuthenticationService.Instance.PlayerId))
            {
                // If the user is already in the lobby, disconnect that player first as there can only be one instance of
                // a player in a lobby.
                await LeaveLobby(lobbyToJoin.Id);
            }
            
            // A failed leave is only logged inside LeaveLobby, so the join is still attempted
            // after it.
            try
            {
                Lobby lobby = await Lobbies.Instance.JoinLobbyByIdAsync(lobbyToJoin.Id, options);
                return lobby;
            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
                return null;
            }
        }

        /// <summary>
        /// Removes the signed-in player from the given lobby. Service errors are logged and
        /// swallowed, so the caller gets no signal of whether removal happened.
        /// </summary>
        public async Task LeaveLobby(string lobbyId)
        {
            try
            {
                string playerId = AuthenticationService.Instance.PlayerId;
                await LobbyService.Instance.RemovePlayerAsync(lobbyId, playerId);    
            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
            }
        }

        /// <summary>
        /// Stops the heartbeat held in _heartBeatCoroutine whatever lobbyId is given, then deletes
        /// the lobby. The stopped heartbeat belongs to lobbyId only when that id is the lobby this
        /// component created most recently.
        /// </summary>
        public async Task DeleteLobby(string lobbyId)
        {
            try
            {
                StopCoroutine(_heartBeatCoroutine);
                await LobbyService.Instance.DeleteLobbyAsync(lobbyId);
            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
            }
        }

        /// <summary>
        /// Creates a public lobby with caller-chosen capacity and a member entry named [Server].
        /// The relay join code is passed as the service-side lobby name, and the readable name goes
        /// into data under S2. It returns null on a service error; otherwise it starts a 15-second
        /// heartbeat and returns the lobby.
        /// </summary>
        public async Task<Lobby> CreateDedicatedServerLobbyWithHeartbeatAsync(
            String relayJoinCode,
            string spaceID,
            string lobbyName,
            int maxPlayers,
            string allocationId = null)
        {

            Debug.Log($"creating DedicatedServerLobby: {relayJoinCode}");
            Lobby dedicatedServerLobby;

            CreateLobbyOptions dedicatedServerLobbyOptions = new CreateLobbyOptions();           
            dedicatedServerLobbyOptions.IsPrivate = false;
            // Three public indexed entries: S1 lets queries filter by space, S2 carries the
            // display name, and N1 gives the rank that QueryOpenLobbiesByRank sorts on.
            dedicatedServerLobbyOptions.Data = new Dictionary<string, DataObject>
            {
                {
                    LobbyAttrKey.MelveNexSpaceID.ToString(), 
                    new DataObject(DataObject.VisibilityOptions.Public, value:spaceID, DataObject.IndexOptions.S1)
                },
                {
                    LobbyAttrKey.MelveNexLobbyName.ToString(), 
                    new DataObject(DataObject.VisibilityOptions.Public, value:lobbyName, DataObject.IndexOptions.S2)
                },
                {
                    LobbyAttrKey.Rank.ToString(), 
                    new DataObject(
                        DataObject.VisibilityOptions.Public, 
                        value:Int32.MaxValue.ToString(), // dedicated server always awaits
                        DataObject.IndexOptions.N1)
                }
            };
            // The name [Server] makes PlayerOptions colour this entry mid-grey instead of deriving
            // a colour from the player id.
            dedicatedServerLobbyOptions.Player = PlayerOptions(allocationId, "[Server]");

            try
            {
                dedicatedServerLobby = await LobbyService.Instance.CreateLobbyAsync(relayJoinCode, maxPlayers,
                    dedicatedServerLobbyOptions);
            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
                return null;
            }

            // The heartbeat starts only after creation succeeded, so no pings are sent for a lobby
            // that was never created.
            _heartBeatCoroutine = StartCoroutine(HeartbeatLobbyCoroutine(dedicatedServerLobby.Id, 15));
            return dedicatedServerLobby;
        }
        
        /// <summary>
        /// Same flow as the dedicated-server version, but capacity is fixed at 10 and rank is the
        /// hash of the signed-in player id. That hash can be negative and never exceeds
        /// Int32.MaxValue, so these lobbies never sort above dedicated-server lobbies.
        /// </summary>
        public async Task<Lobby> CreateLobbyWithHeartbeatAsync(
            String relayJoinCode,
            string spaceID,
            string lobbyName,
            string allocationId = null)
        {
            Debug.Log($"creating ServerLobby: {relayJoinCode}");
            Lobby lobby;
            int maxPlayers = 10;
            
            CreateLobbyOptions lobbyOptions = new CreateLobbyOptions
            {
                IsPrivate = false,
                Data = new Dictionary<string, DataObject>
                {
                    {
                        LobbyAttrKey.MelveNexSpaceID.ToString(), 
                        new DataObject(DataObject.VisibilityOptions.Public, value:spaceID, DataObject.IndexOptions.S1)
                    },
                    {
                        LobbyAttrKey.MelveNexLobbyName.ToString(), 
                        new DataObject(DataObject.VisibilityOptions.Public, value:lobbyName, DataObject.IndexOptions.S2)
                    },
                    {
                        LobbyAttrKey.Rank.ToString(), 
                        new DataObject(
                            DataObject.VisibilityOptions.Public, 
                            value:AuthenticationService.Instance.PlayerId.GetHashCode().ToString(), 
                            DataObject.IndexOptions.N1)
                    },
                    
                }
            };
            
            // No name is passed, so the member name falls back to SignedUserData.DisplayedName.
            lobbyOptions.Player = PlayerOptions(allocationId);
            
            try
            {
                lobby = await LobbyService.Instance.CreateLobbyAsync(relayJoinCode, maxPlayers, lobbyOptions);
            }
            catch (LobbyServiceException e)
            {
                Debug.Log(e);
                return null;
            }

            _heartBeatCoroutine = StartCoroutine(HeartbeatLobbyCoroutine(lobby.Id, 15));
            return lobby;
        }

        /// <summary>
        /// Builds the local member with four public entries: name, device platform, colour as "#"
        /// plus eight RGBA hex digits, and a cumulative index that defaults to 0. The colour comes
        /// from the player id, except that the exact name [Server] forces grey (0.5, 0.5, 0.5). The
        /// result is also stored in LocalPlayer.
        /// </summary>
        Player PlayerOptions(
            String allocId, 
            string playerName = null,
            int nPlayer = 0)
        {
            // generate player colors
            Color clr = MultiplayerColor.GetColorFromId(AuthenticationService.Instance.PlayerId);
            if (playerName == "[Server]") clr = new Color(0.5f, 0.5f, 0.5f);

            var playerMemberData = new Dictionary<string, PlayerDataObject>()
            {
                {
                    LobbyAttrKey.PlayerName.ToString(),
                    new PlayerDataObject(visibility: PlayerDataObject.VisibilityOptions.Public,
                        value: playerName ?? SignedUserData.DisplayedName)
                },
                {
                    LobbyAttrKey.PlayerDeviceType.ToString(),
                    new PlayerDataObject(visibility: PlayerDataObject.VisibilityOptions.Public,
                        value: AppConfig.Platform.ToString())
                },
                {
                    LobbyAttrKey.PlayerColor.ToString(),
                    new PlayerDataObject(visibility: PlayerDataObject.VisibilityOptions.Public,
                        value: "#" + ColorUtility.ToHtmlStringRGBA(clr))
                },
                {
                    LobbyAttrKey.PlayerIndexCummulative.ToString(),
                    new PlayerDataObject(visibility: PlayerDataObject.VisibilityOptions.Public,
                        value: nPlayer.ToString())
                },
            };


            // Connection info is left null, and allocId is attached as the member's allocation id;
            // it is null when the caller omitted it.
            var player = new Player(AuthenticationService.Instance.PlayerId,
                null,
                playerMemberData,
                allocId
                );
                
            Debug.Log($"Player ID: {AuthenticationService.Instance.PlayerId}");
                
            LocalPlayer = player;
            return player;
        }
            
            
        /// <summary>
        /// Sends a ping, then waits waitTimeSeconds of real time, unaffected by Time.timeScale. It
        /// loops until the coroutine is stopped or the GameObject is deactivated or destroyed. The
        /// ping task is not awaited, so the loop keeps its pace regardless of how a ping ends.
        /// </summary>
        private IEnumerator HeartbeatLobbyCoroutine(string lobbyId, float waitTimeSeconds)
        {
            // One wait object is built and reused for every iteration.
            var delay = new WaitForSecondsRealtime(waitTimeSeconds);
            while (true)
            {
                LobbyService.Instance.SendHeartbeatPingAsync(lobbyId);
                yield return delay;
            }
        }
        

        /// <summary>
        /// Looks up the local auth id among the players of MultiplayerInterface.ConnectedLobby and
        /// parses that player's PlayerColor entry, the "#RRGGBBAA" string PlayerOptions writes. It
        /// returns Color.clear when no player matches the id.
        /// </summary>
        public static Color GetColorFromLobby()
        {
            string localId = MultiplayerInterface.LocalAuthId;
            Color playerColor = Color.clear;

            MultiplayerInterface.ConnectedLobby.Players.ForEach(player => {
                if (player.Id == localId) 
                    ColorUtility.TryParseHtmlString(player.Data["PlayerColor"].Value, out playerColor);
            });

            return playerColor;
        }
        
    }
}
