using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using Microsoft.Azure.Cosmos;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Cosmos
{
    /// <summary>
    /// Builds the Cosmos DB client (gateway mode) from the endpoint and key the host sets, and
    /// holds one container per CosmosDBSoftContainer, each partitioned on "/project". The database
    /// and containers are created on first use. A self-signed certificate is accepted only when
    /// the endpoint is the local machine (the stand-in emulator).
    /// </summary>
    public static class CosmosInterface
    {
        public const string PartitionKeyPath = "/project";

        /// <summary>
        /// Account endpoint, e.g. "https://127.0.0.1:3000/". Set by the host before Setup.
        /// </summary>
        public static string Endpoint { get; set; }

        /// <summary>
        /// Account key. Set by the host before Setup.
        /// </summary>
        public static string Key { get; set; }

        public static string DatabaseId { get; set; } = "MelveNex";

        private static CosmosClient _client;
        private static Task<bool> _creating;
        private static readonly Dictionary<CosmosDBSoftContainer, Container> Containers = new();

        public static bool IsConfigured => !string.IsNullOrEmpty(Endpoint) && !string.IsNullOrEmpty(Key);

        internal static Container _stateContainer => GetContainer(CosmosDBSoftContainer.State);
        internal static Container AnnotationsBlockContainer => GetContainer(CosmosDBSoftContainer.AnnotationsBlock);

        /// <summary>
        /// Builds the client when an endpoint and key are set. Building does not touch the network;
        /// the database and containers are created by the first EnsureReady.
        /// </summary>
        public static void Setup()
        {
            _client?.Dispose();
            _client = null;
            _creating = null;
            Containers.Clear();

            if (!IsConfigured)
            {
                Debug.LogWarning("Cosmos DB endpoint or key not set; database reads and writes are off.");
                return;
            }

            var endpoint = new Uri(Endpoint);
            bool isLocal = endpoint.IsLoopback || endpoint.Host == "localhost";
            var options = new CosmosClientOptions
            {
                ConnectionMode = ConnectionMode.Gateway,
                // A local emulator answers for one address only.
                LimitToEndpoint = isLocal,
            };
            if (isLocal)
            {
                options.HttpClientFactory = () => new HttpClient(new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
                });
            }

            _client = new CosmosClient(Endpoint, Key, options);
            Database database = _client.GetDatabase(DatabaseId);
            foreach (CosmosDBSoftContainer softContainer in Enum.GetValues(typeof(CosmosDBSoftContainer)))
            {
                Containers[softContainer] = database.GetContainer(softContainer.ToString());
            }
        }

        /// <summary>
        /// Null when no client was built.
        /// </summary>
        public static Container GetContainer(CosmosDBSoftContainer softContainer)
        {
            return Containers.TryGetValue(softContainer, out Container container) ? container : null;
        }

        /// <summary>
        /// Creates the database and the containers once. False when no client is configured; a
        /// failed creation is retried by the next call and its network error is rethrown.
        /// </summary>
        public static async Task<bool> EnsureReady()
        {
            if (_client == null)
            {
                return false;
            }

            Task<bool> creating = _creating ??= CreateDatabaseAndContainers();
            try
            {
                return await creating;
            }
            catch
            {
                if (_creating == creating)
                {
                    _creating = null;
                }

                throw;
            }
        }

        private static async Task<bool> CreateDatabaseAndContainers()
        {
            DatabaseResponse database = await _client.CreateDatabaseIfNotExistsAsync(DatabaseId);
            foreach (CosmosDBSoftContainer softContainer in Enum.GetValues(typeof(CosmosDBSoftContainer)))
            {
                ContainerResponse response = await database.Database.CreateContainerIfNotExistsAsync(
                    new ContainerProperties(softContainer.ToString(), PartitionKeyPath));
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
                {
                    Debug.LogWarning($"Cosmos container {softContainer} answered {response.StatusCode}");
                }
            }

            return true;
        }
    }
}
