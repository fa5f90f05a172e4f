using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.AppStateChangeCallbacks;
using MelveNex.API.Content.Allocation.Annotations;
using MelveNex.API.Content.Server;
using MelveNex.API.WorldMapping;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.Visualization;
using MelveNex.Core.Data.WorldMapping;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Modules.Annotations;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.WelveNixClient.ContentState;
using MelveNex.Modules.TexturedMesh;
using MelveNex.Modules.VolumesRenderer;
using MelveNex.Modules.WellSpawner;
using UnityEngine;
using Texture3D = UnityEngine.Texture3D;

namespace MelveNex.API.Content.Allocation
{
    public static class ProjectContentLoading
    {
        /// <summary>
        /// Asynchronously loads well data from the specified local space and instantiates wells in the game.
        /// Enumerates over the well data items, retrieves their collars and cylinders, scales them according
        /// to the specified scaling parameters, and creates MelveNexWell objects. It then adds these wells to
        /// the local space contents and pulls and sets MelveNex data for them. Finally, it spawns each well
        /// in the game world. Any errors encountered during the process are logged.
        /// </summary>
        /// <param name="localSpace">The MelveNex content space containing the well metadata and scaling parameters.</param>
        /// <returns>A Task representing the asynchronous operation.</returns>
        internal static async Task LoadWells(MelveNexSpace localSpace)
        {
            // Get the metadata for the local space
            SpaceMetaData metaData = localSpace.MetaData;

            // Counts every well address, failed or not, so the yield after every 100th item keeps
            // pacing even when items throw. With 250 wells the loop yields after the 100th and
            // 200th items, before their fetches start.
            var wellCounter = 0;
            //Enumerate over all the wells
            foreach (var wellDataItem in metaData.WellsDataAddresses)
            {
                //Increment counter
                wellCounter++;

                // To prevent blocking Main thread
                if (wellCounter % 100 == 0)
                    await Task.Yield();

                // Errors are caught per well, so one bad address is logged and the loop goes on to
                // the next well.
                try
                {
                    // Get collar and cylinder tasks
                    var welveNixBoreholeCollarsTask =
                        WelveNixClientInterface.GetBoreholeCollars(metaData.SpaceId, wellDataItem);
                    // Both fetches are started before either is awaited, so they run concurrently.
                    // Task.WhenAll then rethrows the first failure into the catch below.
                    var welveNixBoreholeCylindersTask =
                        WelveNixClientInterface.GetBoreholeCylinders(metaData.SpaceId, wellDataItem);

                    // Wait for them to finish
                    await Task.WhenAll(welveNixBoreholeCylindersTask, welveNixBoreholeCollarsTask);

                    // Get results by type
                    var welveNixBoreholeCylinders = welveNixBoreholeCylindersTask.Result;
                    // Reading .Result cannot block here, because WhenAll has already completed
                    // both tasks.
                    var welveNixBoreholeCollars = welveNixBoreholeCollarsTask.Result;

                    // Create scaled borehole
                    ScalingParam scalingParam = localSpace.ScalingParam;
                    // The tubes and the collar conversion below share one local copy of
                    // ScalingParam passed by ref, so any change the tube constructor makes to it
                    // carries into the collar conversion.
                    var boreholeTubes = new MelveNexWellTubes(
                        welveNixBoreholeCylinders,
                        ref scalingParam);

                    // Create melveNexData well
                    var melveNexWells = WellSpawnerInterface.WelveNixToMelveNexWellCollars(
                        boreholeTubes,
                        welveNixBoreholeCollars,
                        ref scalingParam);

                    // Add all the links to localSpace contents
                    localSpace.Contents.AddRange(melveNexWells);

                    // The wells are added to Contents and get their pulled state before they are
                    // spawned, so the spawner sees their final data.
                    await StatePuller.PullAndSetMelveNexData(melveNexWells);

                    // Lastly Spawn Wells
                    for (var i = 0; i < melveNexWells.Count; i++)
                    {
                        // Create the well in game
                        WellSpawnerInterface.SpawnWell(melveNexWells[i], localSpace);

                        // To prevent blocking Main thread
                        if (i % 10 == 0)
                            await Task.Yield();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                finally
                {
                    // One completion unit per well address, counted in finally so a failed well
                    // still advances progress. LoadMeshes and LoadScans instead add a single unit
                    // for their whole batch.
                    localSpace.MetaData.loadingToken.completionUnits++;
                }
            }
        }

        /// <summary>
        /// An asynchronous function that loads meshes into a local space. It enumerates over mesh data items,
        /// retrieves the mesh from WelveNix, converts it to a MelveNex mesh, adds the mesh data to the
        /// local space's content, retrieves the mesh metadata from WelveNix, and sets it to its content.
        /// Then pulls and sets MelveNex data for the mesh, spawns the mesh in the world, and updates the XRay
        /// Materials. Any errors encountered during the process are logged in the console.
        /// </summary>
        /// <param name="localSpace">The local space containing the meshes that need to be loaded.</param>
        /// <returns>An asynchronous Task to represent the process of loading meshes.</returns>
        internal static async Task LoadMeshes(MelveNexSpace localSpace)
        {
            // Get the metadata from the local space
            SpaceMetaData metaData = localSpace.MetaData;

            // All static meshes load concurrently. A failure in any one surfaces from WhenAll as a
            // single logged exception, but the other loads still run to completion.
            var taskList = new List<Task>();
            // To prevent blocking Main thread
            await Task.Yield();

            try
            {
                foreach (var staticMeshesDataAddress in metaData.StaticMeshesDataAddresses)
                {
                    // The two boolean values differ on purpose: true here is the doubleSided flag
                    // passed to spawning, while the false inside LoadingSurfaceCommon goes to the
                    // mesh conversion.
                    taskList.Add(
                        LoadingSurfaceCommon(localSpace, metaData, staticMeshesDataAddress, "static_mesh", true)
                    );
                }

                // If any mesh fails, the whole batch still counts as a single completion unit in
                // finally.
                await Task.WhenAll(taskList);
            }
            catch (Exception e)
            {
                // Only the first exception from WhenAll reaches this catch. Failures in other
                // meshes are not logged here.
                Debug.LogException(e);
            }
            finally
            {
                localSpace.MetaData.loadingToken.completionUnits++;
            }
        }

        /// <summary>
        /// Asynchronously loads scan meshes into a local space using surface data addresses from a metadata.
        /// Enumerates over scan data addresses, and retrieves the corresponding surface data by calling the
        /// LoadingSurfaceCommon function. Once the surface data has been loaded, it converts it to a
        /// MelveNex mesh and registers it to the local space. Any exceptions thrown during the process are logged.
        /// </summary>
        /// <param name="localSpace">The local space to load the scan meshes into.</param>
        /// <returns>An asynchronous Task object representing the completion of meshes loading.</returns>
        internal static async Task LoadScans(MelveNexSpace localSpace)
        {
            // Get the metadata
            SpaceMetaData metaData = localSpace.MetaData;

            // Enumerate over scan data
            var taskList = new List<Task>();
            // The yield happens before the try, so the finally increment only runs if the method
            // reaches the try.
            await Task.Yield();
            try
            {
                foreach (var scanDataAddress in metaData.ScanDataAddresses)
                {
                    taskList.Add(
                        LoadingSurfaceCommon(localSpace, metaData, scanDataAddress, "scan_mesh", true)
                    );
                }

                await Task.WhenAll(taskList);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                localSpace.MetaData.loadingToken.completionUnits++;
            }
        }

        /// <summary>
        /// Returns the converted meshes after they have been spawned. Callers in this file discard
        /// the returned list.
        /// </summary>
        private static async Task<List<MelveNexStaticMeshData>> LoadingSurfaceCommon(
            MelveNexSpace localSpace,
            SpaceMetaData metaData,
            string dataItem,
            string blobPath,
            bool doubleSided
        )
        {
            // Without this yield, the first part of the method would run synchronously inside the
            // caller's foreach and delay the start of the other loads.
            await Task.Yield();
            WelveNixTexturedSurface texturedMesh =
                await WelveNixClientInterface.GetMeshes(
                    metaData.SpaceId,
                    dataItem,
                    blobPath);

            await Task.Yield();
            // The conversion runs on a thread-pool thread so the main thread stays free. The next
            // await brings execution back on Unity's synchronization context before Contents is
            // touched.
            var melveNexMeshes =
                await Task.Run(() =>
                    TexturedMeshInterface.WelveNixToMelveNexStaticMesh(texturedMesh, false));

            // To prevent blocking Main thread
            await Task.Yield();

            // Add all the links to localSpace contents
            localSpace.Contents.AddRange(melveNexMeshes);

            // Contents is updated before the meta fetch and spawning, so a later failure leaves
            // the meshes registered but not spawned.
            return await LoadSurfaceFromMelveNexMeshData(localSpace, melveNexMeshes, doubleSided);
        }

        /// <summary>
        /// Every mesh in the list is processed concurrently. The first failure is rethrown only
        /// after all of them have finished.
        /// </summary>
        internal static async Task<List<MelveNexStaticMeshData>> LoadSurfaceFromMelveNexMeshData(
            MelveNexSpace localSpace, List<MelveNexStaticMeshData> melveNexMeshes, bool doubleSided)
        {
            // Each lambda pulls state for the whole melveNexMeshes list rather than only its own
            // meshData. With 3 meshes, the pull runs 3 times over all 3 items.
            await Task.WhenAll(
                melveNexMeshes.Select(
                    async meshData =>
                    {
                        // Get meta
                        await ContentMetaAPI.GetContentMetaAndSetItToContent(meshData);

                        //Spawn meshes in the world
                        await TexturedMeshInterface.SpawnStaticMeshAsync(
                            meshData, localSpace, doubleSided, meshData.MelveNexContentCounter
                        );

                        // Pull and set MelveNex data
                        await StatePuller.PullAndSetMelveNexData(melveNexMeshes);

                        // Update Xray Materials
                        StateApplier.ApplyState(
                            meshData.MeshState);
                    }
                )
            );

            // This log is reached only if every mesh succeeded, because WhenAll throws otherwise.
            Debug.Log($"Spawned {melveNexMeshes.Count} meshes");

            return melveNexMeshes;
        }

        /// <summary>
        /// Loads volumes from metadata into local space. Enumerates over volume data items, retreieves the
        /// volume from the WelveNix client interface, converts it into a MelveNex volume, adds it to
        /// the local space content and pulls and sets MelveNex data for it.
        /// Then resolves and sets content meta for the MelveNex volume, spawns a static volume
        /// and a volume slice and sets their state, and applies the volume state.
        /// </summary>
        /// <param name="localSpace">The local space from which to retrieve and spawn volumes.</param>
        /// <remarks>
        /// Yields to prevent blocking the main thread at different points. Errors are logged.
        /// </remarks>
        internal static async Task LoadVolumes(MelveNexSpace localSpace)
        {
            // Get metadata
            SpaceMetaData metaData = localSpace.MetaData;

            // Enumerate over volumes
            foreach (var dataItem in metaData.VolumeAddresses)
            {
                // To prevent blocking Main thread
                await Task.Yield();
                // A failure is contained to the current volume, and its completion unit is still
                // counted in finally.
                try
                {
                    // Get the volume
                    WelveNixVolume welveNixVolume =
                        await WelveNixClientInterface.GetVolume(metaData.SpaceId, dataItem);

                    // To prevent blocking Main thread
                    await Task.Yield();

                    // Convert to melveNex mesh
                    var volumeName = dataItem.Split('/', StringSplitOptions.None).Last();
                    // The name is the last '/' segment of the address, so "a/b/vol1" gives "vol1".
                    // An address with no '/' is used whole as the name.
                    MelveNexVolume melveNexVolume = new(welveNixVolume, volumeName);

                    // Add to metadata, add to space content and spawn it
                    localSpace.Contents.Add(melveNexVolume, true);

                    #region Set melveNexData from StatePuller

                    await StatePuller.PullAndSetMelveNexData(melveNexVolume);

                    // To prevent blocking Main thread
                    await Task.Yield();

                    #endregion

                    // Get meta
                    await ContentMetaAPI.GetContentMetaAndSetItToContent(melveNexVolume);

                    // Spawn the volume
                    VolumesRendererInterface.SpawnStaticVolumeAndSetState(melveNexVolume, localSpace);

                    // To prevent blocking Main thread
                    await Task.Yield();

                    // The slice is spawned after the static volume, and before the state is
                    // applied to the volume.
                    VolumesRendererInterface.SpawnVolumeSliceAndSetState(melveNexVolume);

                    // To prevent blocking Main thread
                    await Task.Yield();

                    // Get and apply state
                    StateApplier.ApplyState(
                        melveNexVolume, melveNexVolume.VolumeState, false);

                    // The cross-section scale is updated after ApplyState, once the volume's state
                    // has been set.
                    melveNexVolume.UpdateCrossSectionLocalScale();

                    await Task.Yield();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                finally
                {
                    localSpace.MetaData.loadingToken.completionUnits++;
                }
            }
        }


        /// <summary>
        /// Loads particle volumes into the local space using the provided metadata. Enumerates over
        /// the particle volumes in the metadata, loads the corresponding image file, creates a MelveNex
        /// volume, spawns it in the local space, and applies the appropriate state.
        /// </summary>
        /// <param name="localSpace">The space in which to load the particle volumes.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        internal static async Task LoadParticlesVolumes(MelveNexSpace localSpace)
        {
            // Particle volumes follow the same steps as volumes, with these differences: the
            // source is a PNG blob decoded into a Texture3D, there is no content-meta fetch, and
            // true is passed to ApplyState.
            SpaceMetaData metaData = localSpace.MetaData;

            foreach (var dataItem in metaData.ParticleVolumeAddresses)
            {
                //Await
                await Task.Yield();

                // Each particle volume fails on its own and still adds one completion unit.
                try
                {
                    //Await
                    byte[] partVolumeImage =
                        await WelveNixClientInterface.GetByteArrayFromBlob(
                            metaData.SpaceId,
                            $"particle_volumes/{dataItem}.png");

                    //Get the volume
                    Texture3D welveNixVolume = ImagesHelper.DecodePNGIntoPixelColors(partVolumeImage);

                    //Await
                    await Task.Yield();

                    //Convert to melveNex mesh
                    var volumeName = dataItem.Split('/', StringSplitOptions.None).Last();
                    // The full address goes in as a second argument besides the trimmed name,
                    // unlike the volume constructor above.
                    MelveNexVolume melveNexVolume = new(welveNixVolume, dataItem, volumeName);

                    //Add to metadata
                    localSpace.Contents.Add(melveNexVolume, true);

                    #region Set melveNexData from StatePuller

                    await StatePuller.PullAndSetMelveNexData(melveNexVolume);

                    //Await
                    await Task.Yield();

                    #endregion

                    //Spawn space
                    VolumesRendererInterface.SpawnParticlesVolumeAndSetState(melveNexVolume, localSpace);

                    //Await
                    await Task.Yield();

                    // Get state and apply state
                    StateApplier.ApplyState(
                        melveNexVolume,
                        melveNexVolume.VolumeState, true);

                    //Await
                    await Task.Yield();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }

                finally
                {
                    localSpace.MetaData.loadingToken.completionUnits++;
                }
            }
        }

        /// <summary>
        /// Loads project annotations from a MelveNex space. Enumerates over the annotation addresses
        /// in the space metadata and loads each annotation by calling the LoadAnnotation function.
        /// </summary>
        /// <param name="space">The MelveNex space containing the annotations.</param>
        internal static async Task LoadProjectAnnotations(MelveNexSpace space)
        {
            // Annotations load one after another. Neither a try block nor a completion increment
            // is used here, so an exception from LoadAnnotation ends the loop and propagates to
            // the caller.
            foreach (var address in space.MetaData.AnnotationAddresses)
            {
                //Await
                await Task.Yield();

                // Each annotation is awaited before the next begins, so they load strictly in
                // address order.
                await Annotations.Annotations.LoadAnnotation(space, address);
            }
        }

        /// <summary>
        /// Loads the project probes from a given space. Enumerates over the probe addresses
        /// in the space's metadata and loads each probe.
        /// </summary>
        /// <param name="space">The MelveNex space containing the probe addresses.</param>
        internal static async Task LoadProjectProbes(MelveNexSpace space)
        {
            // This follows the same pattern as annotations: sequential loading, no error handling,
            // and no progress units.
            foreach (var address in space.MetaData.ProbesAddresses)
            {
                //Await
                await Task.Yield();

                await Probes.LoadProbe(space, address);
            }
        }


        /// <summary>
        /// Asynchronously loads a well using the given MelveNex data.
        /// </summary>
        /// <param name="melveNexWell">The MelveNex data representing the well.</param>
        /// <param name="localSpace">The MelveNex space associated with the well.</param>
        internal static async Task LoadWell(MelveNexWell melveNexWell, MelveNexSpace localSpace)
        {
            // Spawns a single well that already carries its data, without fetching, scaling,
            // adding to Contents or pulling state.
            WellSpawnerInterface.SpawnWell(melveNexWell, localSpace);
            await Task.Yield();
        }
    }
}
