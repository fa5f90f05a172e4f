/*
 * Writes states, annotation blocks, metadata records and update-tracking documents into Cosmos DB
 * containers supplied by the caller. States and blocks are upserted, so a write replaces any item
 * with the same id in the same partition. Metadata is upserted without an explicit partition key.
 * Update pages and space update managers are created once and afterwards changed through patch
 * operations. Every method catches its exceptions and only logs them, so awaiting callers complete
 * normally even when the write did not happen.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Updates;
using System;
using System.Threading.Tasks;
using Debug = UnityEngine.Debug;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using Microsoft.Azure.Cosmos;
using Newtonsoft.Json;

namespace MelveNex.Modules.WelveNixClient.Cosmos
{
    internal static class CosmosWrite
    {
        public static async Task AddToContainerAsync(BaseState state, Container container)
        {
            try
            {
                // Cosmos requires this SpaceId to match the partition value inside the serialized
                // state; a mismatch is rejected by the service and ends up only as the warning
                // below.
                var partitionKey = new PartitionKey(state.SpaceId);
                ItemResponse<BaseState> stateResponse = await container.UpsertItemAsync(
                    state, partitionKey);

                Debug.Log($"<color=#0000ff>State item in database with id: {stateResponse.Resource.MelveNexContentId} written</color>\n");
            }
            catch (Exception e)
            {
                Debug.LogWarning(
                    $"State Error while writing in cosmos. LE ResourceID {state.MelveNexContentId} of" +
                    $"{state.ThisContent.Name}. Error Message" + e.Message);
            }
        }

        public static async Task AddToContainerAsync(BlockClassMeta blockClassMeta, Container container)
        {
            try
            {
                // With no partition key given, the SDK extracts it from the serialized item using
                // the container's partition key path.
                ItemResponse<BlockClassMeta> blockClassMetaResponse = await container.UpsertItemAsync(
                    blockClassMeta);
                Debug.Log($"Annotation item in database with id: {blockClassMetaResponse.Resource.BlockClassId} written\n");
            }
            catch (Exception e)
            {
                Debug.LogError("Annotations Meta Error while writing in cosmos:" + e.Message);
            }
        }

        public static async Task AddToContainerAsync(ContentMeta contentMeta, Container container)
        {
            try
            {
                ItemResponse<ContentMeta> contentMetaResponse = await container.UpsertItemAsync(
                    contentMeta);
                Debug.Log($"Content item in database with id: {contentMetaResponse.Resource} written\n");
            }
            catch (Exception e)
            {
                Debug.LogError("Content Meta Error while writing in cosmos:" + e.Message);
            }
        }

        public static async Task AddToContainerAsync(AnnotationBaseBlock baseBlock, Container container)
        {
            try
            {
                // Blocks are partitioned by SpaceId, the same value ReadIntoBlock uses as the
                // partition key when reading them back.
                var partitionKey = new PartitionKey(baseBlock.SpaceId);
                ItemResponse<AnnotationBaseBlock> blockResponse = await container.UpsertItemAsync(
                    baseBlock, partitionKey);
                Debug.Log($"Annotation {baseBlock.BlockType} block item in database with id: {blockResponse.Resource.WelveNixResourceId} written\n");
            }
            catch (Exception e)
            {
                Debug.LogError("Annotations Block Error while writing in cosmos:" + e.Message);
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Create, unlike upsert, fails with a conflict when a page with the same id already exists
        /// in the partition, and that failure is only logged as a warning.
        /// </summary>
        public static async Task CreateInContainerAsync(UpdatesPage updatesPage, Container container)
        {

            try
            {
                string jsonString = JsonConvert.SerializeObject(updatesPage);
                var partitionKey = new PartitionKey(updatesPage.SpaceId);
                ItemResponse<UpdatesPage> updatesPageResponse = await container.CreateItemAsync(
                        updatesPage, partitionKey);
            }
            catch (Exception e)
            {
                Debug.LogWarning("UpdatesPage Error while writing in cosmos:" + e.Message);
            }
        }

        public static async Task CreateInContainerAsync(SpaceUpdatesManager spaceUpdatesManager, Container container)
        {
            try
            {
                string jsonString = JsonConvert.SerializeObject(spaceUpdatesManager);
                // This document is partitioned by OwnerId rather than SpaceId; the counter patch
                // below addresses it with the same key.
                var partitionKey = new PartitionKey(spaceUpdatesManager.OwnerId);
                ItemResponse<SpaceUpdatesManager> updatesMetaResponse = await container.CreateItemAsync(
                        spaceUpdatesManager, partitionKey);
            }
            catch (CosmosException e)
            {

                // A conflict means the manager document already exists, so the in-memory flag is
                // cleared to mark it as not new and no warning is logged; other Cosmos errors fall
                // through to the warning.
                if (e.StatusCode  == System.Net.HttpStatusCode.Conflict)
                {
                    spaceUpdatesManager.IsNew = false;
                    return;
                }

                Debug.LogWarning("UpdatesMeta Error while writing in cosmos:" + e.Message);
            }            

            catch (Exception e)
            {
                Debug.LogWarning("UpdatesMeta Error while writing in cosmos:" + e.Message);
            }
        }

        internal static async Task PatchContainerAsync(UpdatesPage updatesPage, Container container, PatchOperation[] patchOperations)
        {

            try
            {
                // Applies the caller's operations to the page addressed by UpdatesPageId within
                // its SpaceId partition; the local page object is neither sent nor refreshed from
                // the response.
                ItemResponse<UpdatesPage> updatesPageResponse = await container.PatchItemAsync<UpdatesPage>(
                        updatesPage.UpdatesPageId,
                        new PartitionKey(updatesPage.SpaceId),
                        patchOperations
                        );
            }
            catch (Exception e)
            {
                Debug.LogWarning("UpdatesPage Error while writing in cosmos:" + e.Message);
            }
        }

        public static async Task PatchContainerAsync(SpaceUpdatesManager spaceUpdatesManager, int counter, Container container)
        {
            try
            {
                // The increment is applied by the service without reading the document first, so a
                // stored counter of 5 patched with 3 becomes 8; a negative value lowers it.
                var patchOperations = new[]
                {
                    PatchOperation.Increment("/counter", counter)
                };

                // Addresses the document by SpaceId as its id within the OwnerId partition.
                ItemResponse<SpaceUpdatesManager> meta = await container.PatchItemAsync<SpaceUpdatesManager>(
                        spaceUpdatesManager.SpaceId,
                        new PartitionKey(spaceUpdatesManager.OwnerId), //This is the owner
                        patchOperations
                        );

                Debug.Log(meta.Resource);
            }
            catch (Exception e)
            {
                Debug.LogWarning("UpdatesPage Error while writing in cosmos:" + e.Message);
            }
        }
    }
}
