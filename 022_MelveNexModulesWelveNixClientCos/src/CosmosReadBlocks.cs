/*
 * Loads annotation blocks and content states from Cosmos DB, or from a local cache when offline
 * mode is enabled, and fills an existing object in place rather than returning a new one. Both
 * public methods follow the same steps: choose the source, fetch raw JSON, refresh the cache with
 * any non-null result, then overlay its fields onto the caller's object with Newtonsoft's
 * PopulateObject. A null result leaves the target untouched.
 */
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalAppState;
using Microsoft.Azure.Cosmos;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Cosmos
{
    public static class CosmosReadBlocks
    {
        public static async Task ReadIntoBlock(AnnotationBaseBlock block)
        {
            // Takes the second slash-separated segment, so "abc/123" yields "123"; an address
            // without a slash throws IndexOutOfRangeException.
            string itemId = block.Address.Split('/')[1];
            string ownerId = block.SpaceId;
            // The literal "None" maps to PartitionKey.None, the key for items stored without a
            // partition value.
            PartitionKey partitionKey = ownerId == "None" ? PartitionKey.None : new PartitionKey(ownerId);
            Container container = CosmosInterface.AnnotationsBlockContainer;
            string blockString;
            if (PrimalOfflineModeState.Enabled)
            {
                blockString = Cache.ReadJson(itemId, partitionKey, container);
            }
            else
            {
                blockString = await ReadBlockJson(itemId, partitionKey, container);
            }

            if (blockString != null)
            {
                // Runs in both modes, so an online read keeps the offline cache current for later
                // offline reads.
                Cache.WriteJson(blockString, itemId, partitionKey, container);
                JsonConvert.PopulateObject(blockString, block);
            }
        }

        public static async Task ReadIntoContentState(BaseState state, string itemId, PartitionKey partitionKey)
        {
            Container container = CosmosInterface._stateContainer;
            string contentStateString;
            if (PrimalOfflineModeState.Enabled)
            {
                contentStateString = Cache.ReadJson(itemId, partitionKey, container);
            }
            else
            {
                contentStateString = await ReadBlockJson(itemId, partitionKey, CosmosInterface._stateContainer);
            }

            if (contentStateString != null)
            {
                Cache.WriteJson(contentStateString, itemId, partitionKey, container);
                JsonConvert.PopulateObject(contentStateString, state);
            }
        }


        /// <summary>
        /// Generic structure for getting a block or a state or a update.
        /// </summary>
        private static async Task<string> ReadBlockJson(string id, PartitionKey partitionKey, Container container)
        {

            try
            {
                // The stream read skips SDK deserialization; RootElement.ToString then returns the
                // item's raw JSON text for Newtonsoft to consume.
                ResponseMessage itemResponse = await container.ReadItemStreamAsync(id, partitionKey);

                JsonDocument doc = await JsonDocument.ParseAsync(itemResponse.Content);

                string result = doc.RootElement.ToString();

                CosmosRead.LastElapsedTime = itemResponse.Diagnostics.GetClientElapsedTime();
                return result;
            }
            catch (NullReferenceException e)
            {
                Debug.LogError($"Cosmos Read Error: {id}. This happened to me when there was not an empty " +
                               $"Json constructor set up for the class T. The error message is: {e.Message}");
                return null;
            }
            catch (HttpRequestException webE)
            {
                Debug.LogWarning($"Unable to get connection. The error message is: {webE.Message}");
                CosmosRead.LastElapsedTime = TimeSpan.Zero;
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
