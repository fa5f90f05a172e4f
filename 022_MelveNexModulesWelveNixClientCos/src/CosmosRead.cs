using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using MelveNex.Core.PrimalAppState;
using Microsoft.Azure.Cosmos;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Cosmos
{
    /// <summary>
    /// Reads whole items and query results, with the same rules as CosmosReadBlocks: offline mode
    /// reads the local cache, every successful read is written back to it, a missing item is null
    /// and only connection failures are rethrown.
    /// </summary>
    public static class CosmosRead
    {
        /// <summary>
        /// Client-side time of the last item read; zero after a connection failure.
        /// </summary>
        public static TimeSpan LastElapsedTime;

        public static async Task<T> ReadItem<T>(string id, PartitionKey partitionKey, Container container) where T : class
        {
            string json;
            if (PrimalOfflineModeState.Enabled)
            {
                json = Cache.ReadJson(id, partitionKey, container);
            }
            else
            {
                if (container == null)
                {
                    return null;
                }

                try
                {
                    using ResponseMessage response = await container.ReadItemStreamAsync(id, partitionKey);
                    LastElapsedTime = response.Diagnostics.GetClientElapsedTime();
                    if (!response.IsSuccessStatusCode)
                    {
                        if (response.StatusCode != HttpStatusCode.NotFound)
                        {
                            Debug.LogWarning($"Cosmos read of {id} answered {response.StatusCode}: {response.ErrorMessage}");
                        }

                        return null;
                    }

                    using var reader = new StreamReader(response.Content);
                    json = await reader.ReadToEndAsync();
                }
                catch (HttpRequestException e)
                {
                    Debug.LogWarning($"Unable to get connection. The error message is: {e.Message}");
                    LastElapsedTime = TimeSpan.Zero;
                    throw;
                }
            }

            if (json == null)
            {
                return null;
            }

            Cache.WriteJson(json, id, partitionKey, container);
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"Cosmos item {id} could not be read as {typeof(T).Name}: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Runs the query inside one partition. Offline, or without a container, the result is
        /// empty.
        /// </summary>
        public static async Task<List<T>> Query<T>(string sql, string partitionKeyValue, Container container)
        {
            var results = new List<T>();
            if (PrimalOfflineModeState.Enabled || container == null)
            {
                return results;
            }

            var options = new QueryRequestOptions { PartitionKey = new PartitionKey(partitionKeyValue) };
            using FeedIterator<T> iterator = container.GetItemQueryIterator<T>(new QueryDefinition(sql), null, options);
            while (iterator.HasMoreResults)
            {
                FeedResponse<T> page = await iterator.ReadNextAsync();
                results.AddRange(page);
            }

            return results;
        }
    }
}
