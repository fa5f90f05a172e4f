// Stand-in for Unity Gaming Services Lobby (Unity.Services.Lobbies): no servers. The lobby list is
// kept in memory in this process; queries filter and order it for real (string/number index
// fields, available slots, creation time), and the creator of a lobby is its host and first player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Lobbies.Models;

namespace Unity.Services.Lobbies
{
    public class LobbyServiceException : Exception
    {
        public LobbyServiceException(string message) : base(message)
        {
        }
    }

    public class QueryLobbiesOptions
    {
        public int Count { get; set; } = 10;
        public int Skip { get; set; }
        public bool SampleResults { get; set; }
        public List<QueryFilter> Filters { get; set; }
        public List<QueryOrder> Order { get; set; }
    }

    public class CreateLobbyOptions
    {
        public bool IsPrivate { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class JoinLobbyByIdOptions
    {
        public Player Player { get; set; }
    }

    public interface ILobbyService
    {
        Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null);
        Task<Lobby> GetLobbyAsync(string lobbyId);
        Task<Lobby> JoinLobbyByIdAsync(string lobbyId, JoinLobbyByIdOptions options = null);
        Task RemovePlayerAsync(string lobbyId, string playerId);
        Task DeleteLobbyAsync(string lobbyId);
        Task SendHeartbeatPingAsync(string lobbyId);
        Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options = null);
    }

    public class LobbyService : ILobbyService
    {
        static readonly LobbyService Shared = new LobbyService();

        readonly List<Lobby> _lobbies = new List<Lobby>();

        public static ILobbyService Instance => Shared;

        Lobby Find(string lobbyId)
        {
            Lobby lobby = _lobbies.FirstOrDefault(l => l.Id == lobbyId);
            if (lobby == null)
                throw new LobbyServiceException($"Lobby {lobbyId} not found.");
            return lobby;
        }

        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options = null)
        {
            if (string.IsNullOrEmpty(lobbyName) || maxPlayers < 1)
                throw new LobbyServiceException("A lobby needs a name and at least one player slot.");
            // The host comes only from options.Player, so without one the lobby has no host and no
            // players; the real service makes the signed-in caller the host and first player.
            var lobby = new Lobby(Guid.NewGuid().ToString("N"), lobbyName, maxPlayers, options?.IsPrivate ?? false,
                options?.Player?.Id, options?.Data);
            if (options?.Player != null)
                lobby.Players.Add(options.Player);
            lock (_lobbies)
                _lobbies.Add(lobby);
            return Task.FromResult(lobby);
        }

        public Task<Lobby> GetLobbyAsync(string lobbyId)
        {
            // Any caller gets the lobby, member or not, whereas the real service answers only to
            // players in the lobby.
            lock (_lobbies)
                return Task.FromResult(Find(lobbyId));
        }

        public Task<Lobby> JoinLobbyByIdAsync(string lobbyId, JoinLobbyByIdOptions options = null)
        {
            lock (_lobbies)
            {
                Lobby lobby = Find(lobbyId);
                Player player = options?.Player;
                // With no Player in options, no one is added and the lobby is just returned; the
                // real service joins the signed-in player.
                if (player != null && lobby.Players.All(p => p.Id != player.Id))
                {
                    if (lobby.AvailableSlots <= 0)
                        throw new LobbyServiceException($"Lobby {lobbyId} is full.");
                    lobby.Players.Add(player);
                }
                return Task.FromResult(lobby);
            }
        }

        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            lock (_lobbies)
            {
                Lobby lobby = Find(lobbyId);
                lobby.Players.RemoveAll(p => p.Id == playerId);
                if (lobby.HostId == playerId)
                    lobby.HostId = lobby.Players.FirstOrDefault()?.Id;
            }
            return Task.CompletedTask;
        }

        public Task DeleteLobbyAsync(string lobbyId)
        {
            // Any caller can delete any lobby here, while the real service lets only the host do
            // so.
            lock (_lobbies)
                _lobbies.Remove(Find(lobbyId));
            return Task.CompletedTask;
        }

        public Task SendHeartbeatPingAsync(string lobbyId)
        {
            lock (_lobbies)
                Find(lobbyId).LastUpdated = DateTime.UtcNow;
            return Task.CompletedTask;
        }

        public Task<QueryResponse> QueryLobbiesAsync(QueryLobbiesOptions options = null)
        {
            options ??= new QueryLobbiesOptions();
            lock (_lobbies)
            {
                IEnumerable<Lobby> found = _lobbies.Where(l => !l.IsPrivate);
                foreach (QueryFilter filter in options.Filters ?? new List<QueryFilter>())
                    found = found.Where(filter.Matches).ToList();

                List<Lobby> list = found.ToList();
                List<QueryOrder> orders = options.Order ?? new List<QueryOrder>();
                if (orders.Count > 0)
                {
                    list.Sort((a, b) =>
                    {
                        foreach (QueryOrder order in orders)
                        {
                            int c = order.Compare(a, b);
                            if (c != 0)
                                return c;
                        }
                        return 0;
                    });
                }

                // SampleResults is ignored, so results always come in list or sort order.
                List<Lobby> page = list.Skip(options.Skip).Take(options.Count).ToList();
                // Results are the live Lobby objects, with every player and all data whatever its
                // visibility, so later changes show through them; the real service returns copies
                // holding public data only.
                return Task.FromResult(new QueryResponse(page));
            }
        }
    }

    /// <summary>The older entry point to the same service.</summary>
    public static class Lobbies
    {
        public static ILobbyService Instance => LobbyService.Instance;
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public string Id { get; }
        public string Name { get; }
        public int MaxPlayers { get; }
        public bool IsPrivate { get; }
        public string HostId { get; internal set; }
        public List<Player> Players { get; } = new List<Player>();
        public Dictionary<string, DataObject> Data { get; }
        public DateTime Created { get; } = DateTime.UtcNow;
        public DateTime LastUpdated { get; internal set; } = DateTime.UtcNow;
        public int AvailableSlots => MaxPlayers - Players.Count;

        public Lobby(string id, string name, int maxPlayers, bool isPrivate, string hostId, Dictionary<string, DataObject> data)
        {
            Id = id;
            Name = name;
            MaxPlayers = maxPlayers;
            IsPrivate = isPrivate;
            HostId = hostId;
            Data = data != null ? new Dictionary<string, DataObject>(data) : new Dictionary<string, DataObject>();
        }

        internal DataObject Indexed(DataObject.IndexOptions index) =>
            Data.Values.FirstOrDefault(d => d.Index == index);
    }

    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public,
            Member,
            Private
        }

        public enum IndexOptions
        {
            None,
            S1, S2, S3, S4, S5,
            N1, N2, N3, N4, N5
        }

        public VisibilityOptions Visibility { get; }
        public string Value { get; }
        public IndexOptions Index { get; }

        public DataObject(VisibilityOptions visibility, string value = null, IndexOptions index = IndexOptions.None)
        {
            Visibility = visibility;
            Value = value;
            Index = index;
        }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions
        {
            Public,
            Member,
            Private
        }

        public VisibilityOptions Visibility { get; }
        public string Value { get; }

        public PlayerDataObject(VisibilityOptions visibility, string value = null)
        {
            Visibility = visibility;
            Value = value;
        }
    }

    public class Player
    {
        public string Id { get; }
        public string ConnectionInfo { get; }
        public Dictionary<string, PlayerDataObject> Data { get; }
        public string AllocationId { get; }

        public Player(string id = null, string connectionInfo = null, Dictionary<string, PlayerDataObject> data = null, string allocationId = null)
        {
            Id = id;
            ConnectionInfo = connectionInfo;
            Data = data ?? new Dictionary<string, PlayerDataObject>();
            AllocationId = allocationId;
        }
    }

    public class QueryFilter
    {
        public enum FieldOptions
        {
            MaxPlayers,
            AvailableSlots,
            Name,
            Created,
            LastUpdated,
            S1, S2, S3, S4, S5,
            N1, N2, N3, N4, N5
        }

        public enum OpOptions
        {
            EQ,
            NE,
            LT,
            LE,
            GT,
            GE,
            CONTAINS
        }

        public FieldOptions Field { get; }
        public string Value { get; }
        public OpOptions Op { get; }

        public QueryFilter(FieldOptions field, string value, OpOptions op)
        {
            Field = field;
            Value = value;
            Op = op;
        }

        internal bool Matches(Lobby lobby)
        {
            IComparable actual = QueryFields.Get(lobby, Field.ToString());
            if (actual == null)
                return false;
            if (Op == OpOptions.CONTAINS)
                return actual.ToString().Contains(Value ?? "");
            IComparable wanted = actual is double
                ? double.Parse(Value, CultureInfo.InvariantCulture)
                : actual is DateTime ? DateTime.Parse(Value, CultureInfo.InvariantCulture) : (IComparable)Value;
            int c = actual.CompareTo(wanted);
            return Op switch
            {
                OpOptions.EQ => c == 0,
                OpOptions.NE => c != 0,
                OpOptions.LT => c < 0,
                OpOptions.LE => c <= 0,
                OpOptions.GT => c > 0,
                OpOptions.GE => c >= 0,
                _ => false
            };
        }
    }

    public class QueryOrder
    {
        public enum FieldOptions
        {
            Name,
            MaxPlayers,
            AvailableSlots,
            Created,
            LastUpdated,
            S1, S2, S3, S4, S5,
            N1, N2, N3, N4, N5
        }

        public bool Asc { get; }
        public FieldOptions Field { get; }

        public QueryOrder(bool asc, FieldOptions field)
        {
            Asc = asc;
            Field = field;
        }

        internal int Compare(Lobby a, Lobby b)
        {
            IComparable x = QueryFields.Get(a, Field.ToString());
            IComparable y = QueryFields.Get(b, Field.ToString());
            int c = x == null ? (y == null ? 0 : -1) : (y == null ? 1 : x.CompareTo(y));
            return Asc ? c : -c;
        }
    }

    public class QueryResponse
    {
        public List<Lobby> Results { get; }

        public QueryResponse(List<Lobby> results)
        {
            Results = results;
        }
    }

    static class QueryFields
    {
        /// <summary>The lobby's value for a query field; indexed data fields S* are strings, N* numbers.</summary>
        internal static IComparable Get(Lobby lobby, string field)
        {
            switch (field)
            {
                case "Name": return lobby.Name;
                case "MaxPlayers": return (double)lobby.MaxPlayers;
                case "AvailableSlots": return (double)lobby.AvailableSlots;
                case "Created": return lobby.Created;
                case "LastUpdated": return lobby.LastUpdated;
            }
            DataObject data = lobby.Indexed((DataObject.IndexOptions)Enum.Parse(typeof(DataObject.IndexOptions), field));
            if (data?.Value == null)
                return null;
            if (field[0] == 'N')
                return double.TryParse(data.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double n) ? n : (IComparable)null;
            return data.Value;
        }
    }
}
