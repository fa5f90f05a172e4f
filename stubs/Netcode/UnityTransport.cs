// Stand-in for Unity Transport for Netcode (Unity.Netcode.Transports.UTP.UnityTransport) and
// Unity.Networking.Transport.Relay.RelayServerData: no network; the transport keeps the relay data
// it is given, and RelayServerData holds the allocation values it is built from.
using System;
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public RelayServerData RelayServerData { get; private set; }
        public bool HasRelayServerData { get; private set; }

        public void SetRelayServerData(RelayServerData serverData)
        {
            RelayServerData = serverData;
            HasRelayServerData = true;
        }
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        public Guid AllocationId { get; }
        public string ConnectionType { get; }
        public bool IsHost { get; }

        public RelayServerData(Allocation allocation, string connectionType)
        {
            AllocationId = allocation.AllocationId;
            ConnectionType = connectionType;
            IsHost = true;
        }

        public RelayServerData(JoinAllocation allocation, string connectionType)
        {
            AllocationId = allocation.AllocationId;
            ConnectionType = connectionType;
            IsHost = false;
        }
    }
}
