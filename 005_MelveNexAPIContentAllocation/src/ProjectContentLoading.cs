/*
 * Loads a space's content into the scene from the remote client: wells, volumes and particle
 * volumes, then annotations. Each loader walks an address list from the space metadata. For each
 * address it fetches the data, builds content objects, adds them to `space.Contents`, pulls their
 * state and spawns their scene objects, yielding often so the frame loop keeps running. Every
 * address adds one unit to the loading token's progress, whether it loads or fails. Annotation
 * loading takes a snapshot of `space.Contents`, so it only sees content the loaders have already
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.State;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Modules.Annotations;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.WelveNixClient.ContentState;
using MelveNex.Modules.VolumesRenderer;
using MelveNex.Modules.WellSpawner;
using UnityEngine;

namespace MelveNex.API.Content.Allocation
{
    public static class ProjectContentLoading
    {
        /// <summary>
        /// Called once for each content item that has stored annotation metadata, and awaited
        /// before the next item. If it is unassigned when such an item exists, `Invoke` throws.
        /// </summary>
        public static Func<MelveNexContentBase, AnnotationMeta, Task<MelveNexAnnotation>> LoadBlocksAction;

        internal static async Task LoadWells(MelveNexSpace localSpace)
        {
            var metaData = localSpace.MetaData;

            var wellCounter = 0;
            foreach (string dataItem in metaData.WellsDataAddresses)
            {
                wellCounter++;
                // Yields once per 100 addresses, e.g. before the 100th and 200th, so long well
                // lists don't stall a frame.
                if (wellCounter % 100 == 0)
                    await Task.Yield();

                try
                {
                    // Both requests start before either is awaited, so they run at the same time.
                    // `WhenAll` rethrows if either fails, and the catch below logs it.
                    Task<WelveNixBoreholeCollars> collarsTask =
                        WelveNixClientInterface.GetBoreholeCollars(metaData.SpaceId, dataItem);

                    Task<WelveNixBoreholeCylinder> cylindersTask =
                        WelveNixClientInterface.GetBoreholeCylinders(metaData.SpaceId, dataItem);

                    await Task.WhenAll(cylindersTask, collarsTask);

                    WelveNixBoreholeCylinder cylinders = cylindersTask.Result;
                    WelveNixBoreholeCollars collars = collarsTask.Result;

                    // The same local `scalingParam` is passed by ref to both the tube constructor
                    // and the collar conversion.
                    ScalingParam scalingParam = localSpace.ScalingParam;
                    var melveNexWellTubes = new MelveNexWellTubes(cylinders, ref scalingParam);
                    List<MelveNexWell> melveNexWells =
                        WellSpawnerInterface.WelveNixToMelveNexWellCollars(melveNexWellTubes, collars,
                            ref scalingParam);

                    // Wells join the space contents before their state is pulled and they are
                    // spawned. If a later step throws, they stay in contents.
                    localSpace.Contents.AddRange(melveNexWells);

                    await StatePuller.PullAndSetMelveNexData(melveNexWells);

                    for (var i = 0; i < melveNexWells.Count; i++)
                    {
                        WellSpawnerInterface.SpawnWell(melveNexWells[i], localSpace);
                        // Yields after spawning wells 0, 10, 20 and so on.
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
                    // Runs in `finally`, so progress moves on once per address even when loading
                    // fails.
                    localSpace.MetaData.loadingToken.completionUnits++;
                }
            }
        }

        internal static async Task LoadVolumes(MelveNexSpace localSpace)
        {
            var metaData = localSpace.MetaData;

            foreach (string dataItem in metaData.VolumeAddresses)
            {
                await Task.Yield();

                try
                {
                    WelveNixVolume welveNixVolume =
                        await WelveNixClientInterface.GetVolume(metaData.SpaceId, dataItem);

                    await Task.Yield();

                    // The name is the last path segment, e.g. "a/b/vol1" gives "vol1". An address
                    // without '/' is used whole.
                    string volumeName = dataItem.Split('/').Last();

                    var melveNexVolume = new MelveNexVolume(welveNixVolume, volumeName);
                    localSpace.Contents.Add(melveNexVolume);
                    await StatePuller.PullAndSetMelveNexData(melveNexVolume);

                    await Task.Yield();

                    // The static volume is spawned first, then the slice. After both, the volume's
                    // current state is applied again.
                    VolumesRendererInterface.SpawnStaticVolumeAndSetState(melveNexVolume, localSpace);

                    await Task.Yield();

                    VolumesRendererInterface.SpawnVolumeSliceAndSetState(melveNexVolume);

                    await Task.Yield();

                    melveNexVolume.SetState(melveNexVolume.VolumeState, true);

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

        internal static async Task LoadParticlesVolumes(MelveNexSpace localSpace)
        {
            var metaData = localSpace.MetaData;

            foreach (string dataItem in metaData.ParticleVolumeAddresses)
            {
                await Task.Yield();

                try
                {
                    // The blob path is built from the address, e.g. "x" becomes
                    // "particle_volumes/x.png".
                    byte[] imageData =
                        await WelveNixClientInterface.GetByteArrayFromBlob(metaData.SpaceId,
                            "particle_volumes/" + dataItem + ".png");

                    Texture3D welveNixVolume = imageData.DecodePNGIntoPixelColors();

                    await Task.Yield();

                    string volumeName = dataItem.Split('/').Last();

                    // The full address and its last segment are both passed to the constructor.
                    var melveNexVolume = new MelveNexVolume(welveNixVolume, dataItem, volumeName);
                    localSpace.Contents.Add(melveNexVolume);
                    await StatePuller.PullAndSetMelveNexData(melveNexVolume);

                    await Task.Yield();

                    VolumesRendererInterface.SpawnParticlesVolumeAndSetState(melveNexVolume, localSpace);

                    await Task.Yield();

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

        internal static async Task LoadProjectAnnotations(MelveNexSpace space)
        {
            // One snapshot serves both search passes below. Content added to the space after this
            // line is not searched.
            List<MelveNexContentBase> allContent = space.Contents.Dictionary.Values.ToList();
            // If any content already holds stored annotation metadata, its blocks are loaded there
            // and the address-based path is skipped.
            bool newAnnotationsSystem = await SearchForAnnotationsInStateAndLoad(space, allContent);
            if (newAnnotationsSystem)
            {
                return;
            }
            
            // Otherwise, metadata is fetched for each annotation address and stored on the content
            // it refers to. Missing metadata and unmatched content are skipped.
            List<string> annotationsIds = space.MetaData.AnnotationAddresses;
            foreach (string annotation in annotationsIds)
            {
                await Task.Yield();
                AnnotationMeta annotationMeta = await GetAnnotationMeta(space, annotation);
                if (annotationMeta == null)
                {
                    continue;
                }

                AnnotationsInterface.FindContentFromId(space, annotationMeta, out bool found, out MelveNexContentBase base_);
                if (found)
                {
                    base_.BaseState.ContentAnnotationMetaStored = annotationMeta;
                }
            }
            
            // A second pass loads blocks for the metadata just stored. Its result is not needed.
            await SearchForAnnotationsInStateAndLoad(space, allContent);
        }

        private static async Task<bool> SearchForAnnotationsInStateAndLoad(MelveNexSpace space,
            List<MelveNexContentBase> allContent)
        {
            // Becomes true once at least one item had stored metadata. Items are handled one at a
            // time.
            var newAnnotationsSystem = false;
            foreach (var content in allContent)
            {
                await Task.Yield();
                // Items with a null `BaseState` or no stored metadata are skipped.
                var storedAnnotation = content.BaseState?.ContentAnnotationMetaStored;
                if (storedAnnotation != null)
                {
                    var task = LoadBlocksAction.Invoke(content, storedAnnotation);
                    await task;
                    newAnnotationsSystem = true;
                }
            }

            return newAnnotationsSystem;
        }

        /// <summary>
        /// Returns null, after logging the id, when the server has no metadata for it. The caller
        /// skips that annotation.
        /// </summary>
        private static async Task<AnnotationMeta> GetAnnotationMeta(MelveNexSpace space, string annotationId)
        {
            var annotationMeta =
                await WelveNixClientInterface.ReadAnnotationMeta(annotationId, space.MetaData.SpaceId);
            if (annotationMeta == null)
            {
                Debug.LogError("Annotation not found on server: " + annotationId);
                return null;
            }
            return annotationMeta;
        }

        /// <summary>
        /// Spawns a single well, then yields once.
        /// </summary>
        internal static async Task SpawnMelveNexWellWelveNix(MelveNexWell melveNexWell, MelveNexSpace localSpace)
        {
            WellSpawnerInterface.SpawnWell(melveNexWell, localSpace);
            await Task.Yield();
        }
    }
}
