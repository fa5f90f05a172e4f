using System;
using System.IO;
using System.Linq;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Multiplayer.ServerAllocation;
using MelveNex.Modules.WelveNixClient.Cosmos;

namespace MelveNex.Tests
{
    /// <summary>
    /// Points the program at the stand-in servers that stubs/servers.sh started (their addresses are in the
    /// file named by MELVENEX_SERVERS_STATE), as the Player does: NetworkData.Host at the gateway, the Cosmos
    /// endpoint and key at the local Cosmos server, the geomodel compute and Unity services' addresses at the gateway's stand-ins.
    /// </summary>
    public static class StandInServers
    {
        public static readonly bool Running = Connect();

        private static bool Connect()
        {
            _ = TestData.Folder;
            string state = Environment.GetEnvironmentVariable("MELVENEX_SERVERS_STATE") ?? Path.Combine(Path.GetTempPath(), "melvenex-servers.env");
            if (!File.Exists(state))
            {
                return false;
            }

            var values = File.ReadAllLines(state).Where(l => l.Contains('='))
                .ToDictionary(l => l[..l.IndexOf('=')], l => l[(l.IndexOf('=') + 1)..]);
            NetworkData.Host = values["GATEWAY_URL"];
            CosmosInterface.Endpoint = values["COSMOS_ENDPOINT"];
            CosmosInterface.Key = values["COSMOS_KEY"];
            GeoModelingAPI.ComputeUrl = values["GEOMODEL_COMPUTE_URL"];
            ServerAllocator.ServicesUrl = values["UNITY_SERVICES_URL"];
            ServerAllocator.MultiplayUrl = values["MULTIPLAY_URL"];
            CosmosInterface.Setup();
            return true;
        }
    }
}
