// Stand-in for Unity Netcode for GameObjects (Unity.Netcode: NetworkManager, NetworkBehaviour,
// NetworkObject, NetworkVariable<T>, RPC attributes, BufferedLinearInterpolator<T>): no network,
// local only. StartHost makes this process a server that is its own client (client id 0);
// StartServer a server alone; StartClient a client with no remote peers. RPC methods are plain
// method calls, so they run here at once; NetworkVariable keeps its value and raises OnValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkClient
    {
        public ulong ClientId { get; internal set; }
        public NetworkObject PlayerObject { get; set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;

        static NetworkManager _singleton;

        public static NetworkManager Singleton
        {
            get
            {
                if (_singleton == null)
                    _singleton = FindObjectOfType<NetworkManager>();
                return _singleton;
            }
        }

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }

        /// <summary>True while this process is a started client (a host is its own connected client).</summary>
        public bool IsConnectedClient => IsClient && IsListening;

        public ulong LocalClientId { get; private set; }
        public NetworkClient LocalClient { get; private set; }

        readonly Dictionary<ulong, NetworkClient> _connectedClients = new Dictionary<ulong, NetworkClient>();

        /// <summary>The clients connected to this server, by id: a host holds itself.</summary>
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => _connectedClients;

        public event Action OnTransportFailure;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        void Awake()
        {
            if (_singleton == null)
                _singleton = this;
        }

        public bool StartHost()
        {
            if (IsListening)
                return false;
            IsServer = true;
            IsClient = true;
            return Started(ServerClientId);
        }

        public bool StartServer()
        {
            if (IsListening)
                return false;
            IsServer = true;
            IsClient = false;
            IsListening = true;
            LocalClientId = ServerClientId;
            return true;
        }

        /// <summary>
        /// This succeeds at once, with no server, under the fixed client id 1, and it raises
        /// OnClientConnectedCallback immediately. In Netcode, the server assigns the client id and
        /// the callback fires only after a server accepts the connection.
        /// </summary>
        public bool StartClient()
        {
            if (IsListening)
                return false;
            IsServer = false;
            IsClient = true;
            return Started(1);
        }

        bool Started(ulong clientId)
        {
            IsListening = true;
            LocalClientId = clientId;
            LocalClient = new NetworkClient { ClientId = clientId };
            if (IsServer)
                _connectedClients[clientId] = LocalClient;
            OnClientConnectedCallback?.Invoke(clientId);
            return true;
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening)
                return;
            ulong clientId = LocalClientId;
            bool wasClient = IsClient;
            IsServer = false;
            IsClient = false;
            IsListening = false;
            LocalClient = null;
            _connectedClients.Clear();
            if (wasClient)
                OnClientDisconnectCallback?.Invoke(clientId);
        }

        /// <summary>Raises OnTransportFailure, as the transport would on a lost connection.</summary>
        public void RaiseTransportFailure()
        {
            OnTransportFailure?.Invoke();
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        public bool IsSpawned { get; private set; }
        public ulong OwnerClientId { get; private set; }

        public bool IsOwner
        {
            get
            {
                NetworkManager manager = NetworkManager.Singleton;
                return manager != null && manager.IsListening && OwnerClientId == manager.LocalClientId;
            }
        }

        /// <summary>
        /// This spawns whether or not this process is a server or is listening at all. In Netcode,
        /// spawning is allowed only on the server and throws otherwise.
        /// </summary>
        public void Spawn(bool destroyWithScene = false)
        {
            SpawnWithOwnership(NetworkManager.ServerClientId, destroyWithScene);
        }

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
        {
            if (IsSpawned)
                return;
            OwnerClientId = clientId;
            IsSpawned = true;
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>())
                behaviour.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned)
                return;
            IsSpawned = false;
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>())
                behaviour.OnNetworkDespawn();
            if (destroy)
                Destroy(gameObject);
        }

        /// <summary>
        /// This always reparents and returns true. In Netcode, the call returns false unless a
        /// server is reparenting a spawned object, and the new parent must itself carry a
        /// NetworkObject or be null.
        /// </summary>
        public bool TrySetParent(Transform parent, bool worldPositionStays = true)
        {
            transform.SetParent(parent, worldPositionStays);
            return true;
        }

        public bool TrySetParent(GameObject parent, bool worldPositionStays = true)
        {
            return TrySetParent(parent != null ? parent.transform : null, worldPositionStays);
        }

        public bool TrySetParent(NetworkObject parent, bool worldPositionStays = true)
        {
            return TrySetParent(parent != null ? parent.transform : null, worldPositionStays);
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;

        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : 0;

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }
    }

    public enum NetworkVariableReadPermission
    {
        Everyone,
        Owner
    }

    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        T _value;

        public OnValueChangedDelegate OnValueChanged;

        public NetworkVariableReadPermission ReadPerm { get; }
        public NetworkVariableWritePermission WritePerm { get; }

        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            _value = value;
            ReadPerm = readPerm;
            WritePerm = writePerm;
        }

        public T Value
        {
            get => _value;
            // Any caller may write the value here, whatever WritePerm says, and ReadPerm never
            // limits reads. In Netcode, a client without write permission cannot set the value and
            // gets an error.
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                T previous = _value;
                _value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    /// <summary>Interpolates between buffered values; the subclass supplies the maths.</summary>
    public abstract class BufferedLinearInterpolator<T> where T : struct
    {
        T _start;
        T _end;
        float _time;

        public T Current { get; private set; }

        public void ResetTo(T value)
        {
            _start = value;
            _end = value;
            _time = 1f;
            Current = value;
        }

        public void AddMeasurement(T newMeasurement)
        {
            _start = Current;
            _end = newMeasurement;
            _time = 0f;
        }

        /// <summary>Advances by the fraction of the way to the last measurement and returns the value.</summary>
        public T Update(float deltaFraction)
        {
            // The argument is a plain fraction of the way from the last start toward the last
            // measurement. In Netcode, Update takes delta and server times and moves through a
            // buffer of timed measurements.
            _time = Math.Min(1f, _time + deltaFraction);
            Current = Interpolate(_start, _end, _time);
            return Current;
        }

        protected abstract T Interpolate(T start, T end, float time);

        protected abstract T InterpolateUnclamped(T start, T end, float time);
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>Keeps the transform; with no network there is nothing to send.</summary>
    public class NetworkTransform : NetworkBehaviour
    {
        public bool InLocalSpace;

        public void Teleport(Vector3 newPosition, Quaternion newRotation, Vector3 newScale)
        {
            if (InLocalSpace)
            {
                transform.localPosition = newPosition;
                transform.localRotation = newRotation;
            }
            else
            {
                transform.position = newPosition;
                transform.rotation = newRotation;
            }
            transform.localScale = newScale;
        }

        protected virtual bool OnIsServerAuthoritative()
        {
            return true;
        }

        public bool IsServerAuthoritative() => OnIsServerAuthoritative();
    }
}
