/*
 * Gets Unity Relay allocations for a hosting or a joining player and turns each into
 * RelayServerData for the transport, with DTLS in both cases. The static fields keep the most
 * recent join code and allocation id, and each later call overwrites them.
 */
using System.Threading.Tasks;
using Unity.Networking.Transport.Relay;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer.Relay
{
    internal static class RelayManager
    {
        const int m_MaxConnections = 4;

        internal static string RelayJoinCode;
        internal static string RelayAllocationId;

        static string environment = "production";
        
        internal static async Task<RelayServerData> HostRelay(int maxConn)
        {
            //Creating Relay allocation
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(maxConn);
        
            //Retrieve Relay JoinCode
            RelayJoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            // The join code is requested before either field is set, so if either Relay call
            // throws, both fields keep their earlier values.
            RelayAllocationId = allocation.AllocationId.ToString();
            return new RelayServerData(allocation, "dtls");
        }

        internal static async Task<RelayServerData> JoinRelay(string joinCode)
        {
            //Get joined allocation
        
            JoinAllocation joinedAllocation = await Unity.Services.Relay.Relay.Instance.JoinAllocationAsync(joinCode);

            // Joining updates only the allocation id; RelayJoinCode keeps whatever an earlier
            // HostRelay call stored.
            RelayAllocationId = joinedAllocation.AllocationId.ToString();
            return new RelayServerData(joinedAllocation, "dtls");
        }
    }
}
