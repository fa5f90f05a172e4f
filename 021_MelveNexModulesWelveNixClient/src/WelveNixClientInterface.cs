/*
 * Static gateway between the app and its servers. Sign-in, cache and blob members pass their
 * arguments straight to the REST request classes, while database members go through two guards.
 * Reads first ask CanRead, which lets them through in offline mode and otherwise waits for
 * CosmosInterface.EnsureReady; a read that cannot go ahead returns null, an empty list or nothing.
 * Writes ask WritableContainer, which yields null offline, when the database is not ready or when
 * reaching it throws. The write is then skipped and its task still completes normally. Queries
 * find their container from the item type through ContainerFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient.Cosmos;
using MelveNex.Modules.WelveNixClient.Rest;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using MelveNex.Modules.WelveNixClient.Rest.Importer;
using MelveNex.Modules.WelveNixClient.Rest.Requests;
using MelveNex.Modules.WelveNixClient.Rest.StaticData;
using Microsoft.Azure.Cosmos;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient
{
    /// <summary>
    /// The one door from the app to the servers: each member hands on to the gateway request
    /// classes (Rest) or to the database readers and writers (Cosmos).
    /// </summary>
    public static class WelveNixClientInterface
    {
        public const string LoginLoadingTokenName = "Logging in...";
        public const string RefreshLoadingTokenName = "Refreshing session...";

        /// <summary>
        /// Used for absolute links outside the gateway, so the gateway's token is never sent there.
        /// </summary>
        private static readonly HttpClient ExternalClient = new HttpClient();

        /// <summary>
        /// Sets up only the database side, through CosmosInterface; nothing on the gateway side is
        /// touched here.
        /// </summary>
        public static void Setup()
        {
            CosmosInterface.Setup();
        }

        #region Sign-in

        /// <summary>
        /// The request takes no arguments, so the credentials reach it only through NetworkData:
        /// they must be stored before the call, and they stay there afterwards.
        /// </summary>
        public static Task<Dictionary<string, string>> PostUserCredentials(string userName, string password)
        {
            NetworkData.UserName = userName;
            NetworkData.Password = password;
            return UserAuthenticationRequests.PostUserCredentials();
        }

        /// <summary>
        /// Same pattern as the password sign-in: the code is left in NetworkData.AuthCode for the
        /// argument-less request to read.
        /// </summary>
        public static Task<Dictionary<string, string>> PostAuthCode(string code)
        {
            NetworkData.AuthCode = code;
            return UserAuthenticationRequests.PostCodeCredentials();
        }

        public static Task<Dictionary<string, string>> PostRefreshToken()
        {
            return UserAuthenticationRequests.PostRefreshToken();
        }

        #endregion

        #region Cache

        /// <summary>
        /// Nothing is stored here: get and set go straight to RestInterface, so a value set here is
        /// the one the REST layer uses from then on.
        /// </summary>
        public static ulong RestAutoCacheSizeInBytes
        {
            get => RestInterface.AutoCacheMaxSizeInBytes;
            set => RestInterface.AutoCacheMaxSizeInBytes = value;
        }

        /// <summary>
        /// Counts only the CacheMode.Permanet store, not every cache mode.
        /// </summary>
        public static long MeasureOfflineAvailableCacheSizeInBytes()
        {
            return Cache.MeasureSizeInBytes(CacheMode.Permanet);
        }

        /// <summary>
        /// Deletes only that project's entries in the CacheMode.Permanet store; other cache modes
        /// are left alone.
        /// </summary>
        public static void DeleteOfflineAvailableCacheForProject(string projectId)
        {
            Cache.DeleteProject(CacheMode.Permanet, projectId);
        }

        #endregion

        #region Spaces and user data (gateway)

        public static Task<List<AvailableProjectItem>> GetAvailableProjects()
        {
            return UserProjectRequests.GetAvailableProjects();
        }

        /// <summary>
        /// Only SpaceId is read from the item; a null item throws NullReferenceException before any
        /// request is sent.
        /// </summary>
        public static Task<SpaceMetaData> GetProjectMetaData(AvailableProjectItem availableProjectItem)
        {
            return UserProjectRequests.GetProjectMetaData(availableProjectItem.SpaceId);
        }

        public static Task<SpaceMetaData> GetProjectMetaData(string spaceId)
        {
            return UserProjectRequests.GetProjectMetaData(spaceId);
        }

        /// <summary>
        /// Throws, before anything is sent, when the applied mods lack any of requiredMods.
        /// </summary>
        public static Task PostProjectMetaData(SpaceMetaData spaceMetaData, WelveNixMods requiredMods = WelveNixMods.ANY)
        {
            // HasFlag is true only when every bit of requiredMods is also set in AppliedMods, so
            // two required flags with only one applied throws. The method is not async, so the
            // exception is raised at the call itself rather than stored in a returned task.
            if (!AppConfig.AppliedMods.HasFlag(requiredMods))
            {
                throw new Exception($"Cannot post the meta data of space {spaceMetaData.SpaceId} without the rights {requiredMods}.");
            }

            // Unlike the other space members, this one goes to RestInterface, not
            // UserProjectRequests.
            return RestInterface.PostProjectMetaData(spaceMetaData);
        }

        public static Task PostAvailableProjects(List<AvailableProjectItem> availableProjects)
        {
            return UserProjectRequests.PostAvailableProjects(availableProjects);
        }

        /// <summary>
        /// Posts the list and the meta and makes sure the space's blob container exists.
        /// </summary>
        public static Task PostAvailableProjectAndSpaceMeta(List<AvailableProjectItem> availableProjects, SpaceMetaData spaceMetaData)
        {
            return UserProjectRequests.PostNewProject(availableProjects, spaceMetaData);
        }

        public static Task PatchUserWithSpace(string email, AvailableProjectItem availableProjectItem)
        {
            return UserProjectRequests.PatchUserWithNewSpace(email, availableProjectItem);
        }

        public static Task PostCloneSpace(string spaceId)
        {
            return UserProjectRequests.PostCloneSpace(spaceId);
        }

        #endregion

        #region Blobs and static data (gateway)

        public static Task<byte[]> GetByteArrayFromBlob(string projectId, string pathToBlob)
        {
            // The gateway path is built from the arguments: project "p1" and blob "meshes/a.bin"
            // give "container/p1/meshes/a.bin". The project's cache control mode from DeviceData
            // goes with the request.
            return MelveNexHttpClient.GetByteArray($"container/{projectId}/{pathToBlob}",
                DeviceData.GetProjectCacheControlMode(projectId));
        }

        public static Task PutStreamInBlob(Stream stream, string projectId, string pathToBlob)
        {
            return RestInterface.PutStreamInBlob(stream, projectId, pathToBlob);
        }

        public static Task<byte[]> GetStreamFromUrl(string url)
        {
            // This is a plain HttpClient.GetByteArrayAsync. A status that is not a success faults
            // the task with HttpRequestException, and the whole body is held in memory.
            return ExternalClient.GetByteArrayAsync(url);
        }

        /// <summary>
        /// Loads every surface listed under prefix ("static_mesh/" or "scan_mesh/") in the space
        /// meta, or only those whose name (last segment before its first dot) is in
        /// onlyTheseDataAddresses. A surface that fails to load is logged and left out.
        /// </summary>
        public static async Task<List<WelveNixTexturedSurface>> GetMeshesFromMultipleFiles(SpaceMetaData metaData,
            string prefix, List<string> onlyTheseDataAddresses = null)
        {
            // TrimEnd removes every trailing slash, so "static_mesh/" becomes the bucket
            // "static_mesh". That bucket is used both for the address lookup and for each request.
            string bucket = prefix.TrimEnd('/');
            List<string> dataItems = DataAddressesFunctions.GrabDataTypeDataAddress(metaData.Addresses.DataAddresses, bucket);
            if (onlyTheseDataAddresses != null)
            {
                // The name compared is the last path segment up to its first dot:
                // "folder/rock.v2.bin" gives "rock". The match is exact and case-sensitive; an
                // empty list keeps nothing, while null keeps everything.
                dataItems = dataItems
                    .Where(item => onlyTheseDataAddresses.Contains(item.Split('/').Last().Split('.').First()))
                    .ToList();
            }

            // ToList starts every request now, all at once. Without it the Select would be
            // enumerated again below and send each request a second time.
            var tasks = dataItems.Select(dataItem =>
                RestStaticMeshes.RequestWelveNixMeshesAsTexturedSurface(metaData.SpaceId, bucket, dataItem)).ToList();
            try
            {
                // WhenAll waits for every task and then throws only the first failure, so one
                // message is logged however many failed. The failed tasks are filtered out below.
                await Task.WhenAll(tasks);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Some {bucket} surfaces of space {metaData.SpaceId} failed to load: {e.Message}");
            }

            // Result is read only on tasks that ran to completion, so it neither blocks nor
            // rethrows. Null surfaces are dropped too, and the order follows dataItems.
            return tasks.Where(task => task.Status == TaskStatus.RanToCompletion && task.Result != null)
                .Select(task => task.Result).ToList();
        }

        public static Task<WelveNixUnstructRawData> GetUnstructuredMesh(string projectId, string blobPathWithoutExtension)
        {
            return RestStaticMeshes.RequestWelveNixUnstructuredMesh(projectId, blobPathWithoutExtension);
        }

        public static Task<WelveNixVolume> GetVolume(string projectId, string dataItem)
        {
            return RestStaticVolume.RequestWelveNixVolume(projectId, dataItem);
        }

        public static Task<WelveNixBoreholeCollars> GetBoreholeCollars(string projectId, string dataId)
        {
            return RestWellsAsync.RequestWelveNixCollars(projectId, dataId);
        }

        public static Task<WelveNixBoreholeCylinder> GetBoreholeCylinders(string projectId, string dataId)
        {
            return RestWellsAsync.RequestWelveNixBoreholes(projectId, dataId);
        }

        public static Task PushWelveNixUnstructFilesToBlob(WelveNixUnstructRawData welveNixUnstructRawData,
            string blobPathWithoutExtension, UploadLEParams uploadLeParams)
        {
            return SASWelveNixObjects.Upload(blobPathWithoutExtension, welveNixUnstructRawData, uploadLeParams);
        }

        public static Task UploadFileToImport(string localPath, ImportUserArgs importUserArgs)
        {
            return SubsurfaceImporter.UploadFileToImport(localPath, importUserArgs);
        }

        /// <summary>
        /// True when the trigger failed.
        /// </summary>
        public static Task<bool> TriggerImportingFunction(string blobPath)
        {
            return SubsurfaceImporter.TriggerImportingFunction(blobPath);
        }

        #endregion

        #region Database reads (Cosmos)

        /// <summary>
        /// Offline reads go to the cache; online, false means no database is configured.
        /// </summary>
        private static async Task<bool> CanRead()
        {
            // The || short-circuits, so in offline mode EnsureReady is never called. An exception
            // from EnsureReady is not caught here, so reads can fault where writes would only log.
            return PrimalOfflineModeState.Enabled || await CosmosInterface.EnsureReady();
        }

        private static async Task<T> ReadItem<T>(string id, string partitionKey, CosmosDBSoftContainer softContainer)
            where T : class
        {
            // To the caller, null here looks the same as an item that is not stored.
            if (!await CanRead())
            {
                return null;
            }

            return await CosmosRead.ReadItem<T>(id, new PartitionKey(partitionKey),
                CosmosInterface.GetContainer(softContainer));
        }

        /// <summary>
        /// Null when the state is not stored.
        /// </summary>
        public static Task<T> ReadContentState<T>(string stateId, string partitionKey) where T : BaseState
        {
            return ReadItem<T>(stateId, partitionKey, CosmosDBSoftContainer.State);
        }

        /// <summary>
        /// Fills the content's current state with the stored one, if any.
        /// </summary>
        public static async Task ReadIntoState(MelveNexContentBase content)
        {
            if (!await CanRead())
            {
                return;
            }

            // The content's id, with its SpaceId as partition key, selects the stored state, which
            // is read into the object content.BaseState already holds.
            await CosmosReadBlocks.ReadIntoContentState(content.BaseState, content.MelveNexContentId,
                new PartitionKey(content.SpaceId));
        }

        public static async Task ReadIntoAnnotationBlock(AnnotationBaseBlock block)
        {
            if (!await CanRead())
            {
                return;
            }

            await CosmosReadBlocks.ReadIntoBlock(block);
        }

        public static Task<AnnotationMeta> ReadAnnotationMeta(string annotationId, string spaceId)
        {
            // Annotation, probe and content metas all sit in their space's partition under their
            // own id.
            return ReadItem<AnnotationMeta>(annotationId, spaceId, CosmosDBSoftContainer.Annotations);
        }

        public static Task<ProbesMeta> ReadProbesMeta(string probeId, string spaceId)
        {
            return ReadItem<ProbesMeta>(probeId, spaceId, CosmosDBSoftContainer.Probes);
        }

        public static Task<ContentMeta> ReadContentMeta(string contentId, string spaceId)
        {
            return ReadItem<ContentMeta>(contentId, spaceId, CosmosDBSoftContainer.ContentMeta);
        }

        /// <summary>
        /// The updates meta is stored under the space id in the owner's partition.
        /// </summary>
        public static Task<SpaceUpdatesManager> ReadSpaceUpdatesMeta(string spaceId, string ownerId)
        {
            return ReadItem<SpaceUpdatesManager>(spaceId, ownerId, CosmosDBSoftContainer.UpdatesMeta);
        }

        public static Task<UpdatesPage> ReadUpdatesPage(string updatesPageId, string spaceId)
        {
            return ReadItem<UpdatesPage>(updatesPageId, spaceId, CosmosDBSoftContainer.UpdatesPages);
        }

        public static Task<List<UpdatesPage>> QueryAllUpdatesPages(string spaceId)
        {
            // This selects every item in the space's partition of the pages container, so all
            // pages of that space, with no guaranteed order.
            return GeneralQuery<UpdatesPage>("SELECT * FROM c", spaceId);
        }

        /// <summary>
        /// Runs the query in the space's partition of the container that stores T.
        /// </summary>
        public static async Task<List<T>> GeneralQuery<T>(string sql, string spaceId)
        {
            if (!await CanRead())
            {
                // When the database cannot be read this is an empty list, never null.
                return new List<T>();
            }

            // ContainerFor runs only after the read check, so an unmapped T gives an empty list
            // when the database cannot be read and throws otherwise.
            return await CosmosRead.Query<T>(sql, spaceId, CosmosInterface.GetContainer(ContainerFor(typeof(T))));
        }

        private static CosmosDBSoftContainer ContainerFor(Type type)
        {
            // The tests run in this order and the first match wins, so a type that passes more
            // than one goes to the earlier container. A derived type goes where its base does.
            if (typeof(BaseState).IsAssignableFrom(type)) return CosmosDBSoftContainer.State;
            if (typeof(ContentMeta).IsAssignableFrom(type)) return CosmosDBSoftContainer.ContentMeta;
            if (typeof(ProbesMeta).IsAssignableFrom(type)) return CosmosDBSoftContainer.Probes;
            if (typeof(AnnotationMeta).IsAssignableFrom(type)) return CosmosDBSoftContainer.Annotations;
            if (typeof(AnnotationBaseBlock).IsAssignableFrom(type)) return CosmosDBSoftContainer.AnnotationsBlock;
            if (typeof(UpdatesPage).IsAssignableFrom(type)) return CosmosDBSoftContainer.UpdatesPages;
            if (typeof(SpaceUpdatesManager).IsAssignableFrom(type)) return CosmosDBSoftContainer.UpdatesMeta;
            throw new ArgumentOutOfRangeException(nameof(type), type, "No database container stores this type.");
        }

        #endregion

        #region Database writes (Cosmos)

        /// <summary>
        /// Writes only log their errors, as CosmosWrite does; offline nothing is written.
        /// </summary>
        private static async Task<Container> WritableContainer(CosmosDBSoftContainer softContainer)
        {
            // This is checked before EnsureReady, so no database call is made offline.
            if (PrimalOfflineModeState.Enabled)
            {
                return null;
            }

            try
            {
                // A false from EnsureReady and an exception both give null; only the exception is
                // logged.
                return await CosmosInterface.EnsureReady() ? CosmosInterface.GetContainer(softContainer) : null;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Database not reachable for {softContainer}: {e.Message}");
                return null;
            }
        }

        public static async Task Push(BaseState state)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.State);
            // Each write goes ahead only when a container was found. Otherwise the task still
            // completes successfully, so the caller cannot tell that nothing was written.
            if (container != null) await CosmosWrite.AddToContainerAsync(state, container);
        }

        public static async Task Push(ContentMeta contentMeta)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.ContentMeta);
            if (container != null) await CosmosWrite.AddToContainerAsync(contentMeta, container);
        }

        public static async Task Push(AnnotationBaseBlock block)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.AnnotationsBlock);
            if (container != null) await CosmosWrite.AddToContainerAsync(block, container);
        }

        public static async Task CreateInContainerAsync(UpdatesPage updatesPage)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.UpdatesPages);
            if (container != null) await CosmosWrite.CreateInContainerAsync(updatesPage, container);
        }

        public static async Task CreateInContainerAsync(SpaceUpdatesManager spaceUpdatesManager)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.UpdatesMeta);
            if (container != null) await CosmosWrite.CreateInContainerAsync(spaceUpdatesManager, container);
        }

        /// <summary>
        /// Stores the page's slots as they are now; a new update also counts one more on the page.
        /// </summary>
        public static async Task Patch(UpdatesPage updatesPage, Update update)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.UpdatesPages);
            if (container == null) return;

            // Set replaces the whole stored array with the local list, so the update must already
            // be in updatesPage.UpdatesList before this call.
            var operations = new List<PatchOperation> { PatchOperation.Set("/updates", updatesPage.UpdatesList) };
            // A new update made here is a Normal one (PatchUpdatesPage adds it as an AddUpdate): the page's counter
            // keeps up with the space's, else the next update in the page is preceded by counter markers.
            if (update.TypeOfUpdate == TypeOfUpdate.AddUpdate || update.TypeOfUpdate == TypeOfUpdate.Normal)
            {
                // Any other type of update only rewrites the slots and leaves the stored counter
                // as it is.
                operations.Add(PatchOperation.Increment("/counter", 1));
            }

            await CosmosWrite.PatchContainerAsync(updatesPage, container, operations.ToArray());
        }

        /// <summary>
        /// Adds counter (negative to undo) to the space's stored updates counter.
        /// </summary>
        public static async Task Patch(SpaceUpdatesManager spaceUpdatesManager, int counter)
        {
            // For a stored counter of 10, passing 3 leaves 13 and passing -1 leaves 9.
            Container container = await WritableContainer(CosmosDBSoftContainer.UpdatesMeta);
            if (container != null) await CosmosWrite.PatchContainerAsync(spaceUpdatesManager, counter, container);
        }

        /// <summary>
        /// Empties a stored page before the ring of pages writes over it again.
        /// </summary>
        public static async Task PatchCleanUpdatesPage(UpdatesPage updatesPage)
        {
            Container container = await WritableContainer(CosmosDBSoftContainer.UpdatesPages);
            if (container == null) return;

            // There are EntriesPage default Updates, so the stored array keeps its full length
            // with every slot empty.
            var emptyUpdates = Enumerable.Range(0, UpdatesPage.EntriesPage).Select(_ => new Update()).ToArray();
            // The counter goes back to 0 in the same call as the slots.
            var operations = new[]
            {
                PatchOperation.Set("/updates", emptyUpdates),
                PatchOperation.Set("/counter", 0)
            };
            await CosmosWrite.PatchContainerAsync(updatesPage, container, operations);
        }

        #endregion
    }
}
