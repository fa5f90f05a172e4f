using System;
using System.IO;
using System.Linq;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient.Cosmos;

namespace MelveNex.Tests
{
    /// <summary>
    /// Points the program at the stand-in servers that stubs/servers.sh started (their addresses are in the
    /// file named by MELVENEX_SERVERS_STATE), as the Player does: NetworkData.Host at the gateway, the Cosmos
    /// endpoint and key at the local Cosmos server.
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
            CosmosInterface.Setup();
            return true;
        }
    }
}
