/*
 * Loads a space's static and scan meshes and its 3D objects from the server into the space's
 * contents and spawns them. LoadMeshesOptimized checks the prefix and the matching address list,
 * then LoadMeshesCompressed fetches the mesh files, converts each off the main thread, adds the
 * results to the space, reads states and metas in two batched queries, and spawns every mesh
 * concurrently before applying its state. Both mesh phases add to
 * metaData.loadingToken.completionUnits as they go. LoadObjects3D walks the 3D object addresses
 * one at a time, creating each object and reading its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.WelveNixClient.ContentState;
using MelveNex.Modules.TexturedMesh;
using MelveNex.Modules.Objects3D;
using UnityEngine;

namespace MelveNex.API.Content.Allocation
{
    public static class SpaceContentLoadingOptimized
    {
        #region Static Personal API
        internal static async Task LoadMeshesOptimized(MelveNexSpace localSpace, string prefix)
        {
               // Yields first, so the caller continues before any loading work starts.
               await Task.Yield();
            
            try
            {
                switch(prefix)
                {
                    case "static_mesh/":
                        // Static meshes load only when StaticMeshesDataAddresses is non-empty,
                        // scan meshes only when ScanDataAddresses is non-empty.
                        if (localSpace.MetaData.StaticMeshesDataAddresses.Any()) 
                            await LoadMeshesCompressed(localSpace, prefix);
                    break;
                    case "scan_mesh/":
                        if (localSpace.MetaData.ScanDataAddresses.Any())
                            await LoadMeshesCompressed(localSpace, prefix);
                    break;
                    default:
                        // Any other prefix throws inside the try, so it is only logged and the
                        // returned task completes normally.
                        throw new ArgumentOutOfRangeException(nameof(prefix), prefix, null);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static async Task LoadMeshesCompressed
            (MelveNexSpace localSpace, string prefix, List<string> onlyTheseDataAddresses  = null)
        {
            var metaData = localSpace.MetaData;
            string spaceId = metaData.SpaceId;


            var listMeshes = await WelveNixClientInterface.GetMeshesFromMultipleFiles(
                metaData, prefix, onlyTheseDataAddresses);

            // An empty result logs and returns before any progress is added to the loading token.
            if (listMeshes.Count == 0)
            {
                Debug.Log("No " + prefix + " meshes found for space " + spaceId);
                return;
            }
            
            var melveNexMeshes = new List<MelveNexStaticMeshData>();
            foreach (var texturedMesh in listMeshes)
            {
                // CPU-bound conversion offloaded to a background thread
                var listGpm = await Task.Run(() => 
                    TexturedMeshInterface.WelveNixToMelveNexStaticMesh(texturedMesh));

                // One fetched textured mesh can convert into several static meshes, so the results
                // are flattened into one list.
                melveNexMeshes.AddRange(listGpm);

                // Let Unity breathe so input + rendering stay smooth
                await Task.Yield();
                
                // Across the loop this adds StaticMeshesDataAddresses.Count × 0.3 in total, for
                // scan meshes too; with 4 addresses and 2 files each pass adds 0.6, 1.2 in all.
                metaData.loadingToken.completionUnits +=  (metaData.StaticMeshesDataAddresses.Count * 0.3f) / (listMeshes.Count);
            }
            
            // Meshes join the space's contents only after every conversion has finished, and only
            // then get their Space set.
            localSpace.Contents.AddRange(melveNexMeshes);
            melveNexMeshes.ForEach(x => x.Space = localSpace);
            var listOfIdStaticMeshes = melveNexMeshes.Select(x => x.DataHasher.Id).ToList();
            // Each id is escaped and single-quoted for the IN list; ids a and it's become
            // 'a','it\'s'.
            var ids = string.Join(",", listOfIdStaticMeshes.Select(x => "'" + EscapeQueryLiteral(x) + "'"));
            // States and content metas are each fetched in one query covering all meshes, rather
            // than one read per mesh.
            var listOfStates = await WelveNixClientInterface.GeneralQuery<StaticMeshState>(
                    $"SELECT * FROM c WHERE c.id IN ({ids})", spaceId);
            

            var listOfContentMeta = await WelveNixClientInterface.GeneralQuery<ContentMeta>(
                $"SELECT * FROM c WHERE c.id IN ({ids})", spaceId);
            // Apply initial visual states
            await Task.WhenAll(
                melveNexMeshes.Select(async melveNexStaticMesh =>
                {
                    #region Just loading this for debugging purposes
                    // The mesh's stored meta (its modifiers) becomes its ContentMeta, as ContentMetaAPI.GetContentMetaAndSetItToContent sets it.
                    var contentMetas = listOfContentMeta.Where(x => x.WelveNixResourceId == melveNexStaticMesh.MelveNexContentId).ToList();
                    // When several metas match only the first is copied; with none the mesh keeps
                    // its current ContentMeta.
                    if (contentMetas.Count > 0) melveNexStaticMesh.ContentMeta = new ContentMeta(contentMetas[0]);
                    #endregion
                    // Task.WhenAll runs every mesh's spawn at the same time, so meshes do not
                    // finish in list order.
                    await TexturedMeshInterface.SpawnStaticMeshAsync(melveNexStaticMesh, localSpace, saveToCacheIfNotPresent: true,
                        melveNexContentCounter: melveNexStaticMesh.MelveNexContentCounter);
                    // A mesh with no matching state passes null on as its state.
                    var state = listOfStates.FirstOrDefault(x => x.MelveNexContentId == melveNexStaticMesh.MelveNexContentId); 
                    StatePuller.ProcessIncomingStates(melveNexStaticMesh, state);
                    AppStateChangeCallbacks.StateApplier.ApplyState(melveNexStaticMesh.MeshState);
                    // This second phase adds another StaticMeshesDataAddresses.Count × 0.3 over
                    // all meshes, so each static address is worth 0.6 once loading ends.
                    metaData.loadingToken.completionUnits +=  (metaData.StaticMeshesDataAddresses.Count * 0.3f) / (melveNexMeshes.Count);
                    })
            );
        }

        /// <summary>
        /// Spawns the space's 3D objects, listed as "object_3d/kind/id" data addresses, and sets
        /// their saved states. With a list of data ids ("kind/id"), only those are loaded; null
        /// loads them all. An object that fails to load is logged and skipped.
        /// </summary>
        internal static async Task LoadObjects3D(SpaceMetaData metaData, List<string> onlyTheseDataIds)
        {
            MelveNexSpace space = metaData.Space;

            foreach (string dataAddress in metaData.Object3DAddresses)
            {
                // The data id is the address up to its first '.', and the filter list is matched
                // against that id.
                string dataId = dataAddress.Split('.')[0];
                if (onlyTheseDataIds != null && !onlyTheseDataIds.Contains(dataId)) continue;

                try
                {
                    // The kind is the first part of the id, e.g. "page" in "page/42".
                    string[] parts = dataId.Split('/');
                    // Ids with fewer than two segments, or whose first segment is not an
                    // Object3DType name, ignoring case, are logged and skipped.
                    if (parts.Length < 2 || !Enum.TryParse(parts[0], true, out Object3DType object3DType))
                    {
                        Debug.LogWarning($"Unknown 3D object address {dataAddress} in space {metaData.SpaceId}.");
                        continue;
                    }

                    // All segments after the kind are joined back, so "page/a/b" yields id "a/b".
                    MelveNexObject3D object3D =
                        Objects3DInterface.NewObject3D(space, object3DType, string.Join("/", parts.Skip(1)));
                    space.Contents.Add(object3D);

                    // Each state read is awaited inside the loop, so objects load one at a time.
                    object3D.SetState(
                        await WelveNixClientInterface.ReadContentState<Object3DState>(object3D.MelveNexContentId,
                            object3D.SpaceId), true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
        #endregion

        private static string EscapeQueryLiteral(string value)
        {
            // Backslashes are doubled before quotes get a backslash; the other order would double
            // the backslash just added for a quote. Null comes back as null, which the caller
            // quotes as ''.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
