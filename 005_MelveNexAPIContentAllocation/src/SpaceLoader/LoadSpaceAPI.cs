using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.Routines;
using MelveNex.Modules.GeoModeling;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;

namespace MelveNex.API.Content.Allocation.SpaceLoader
{

    /// <summary>
    /// This API allows loading spaces through their MelveNexContent data.
    /// Occurs when the user enters a Space in the Virtual Reality world (or single space)
    /// </summary>
    public static class LoadSpaceAPI
    {

        /// <summary>
        /// Load all data for the space. MelveNexSpace object must be already initialized.
        /// </summary>
        public static async Task LoadAllDataInSpace(MelveNexSpace space)
        {
            //reset the meta data from the server and Scale it if necessary
            ContentMeta contentMeta = await WelveNixClientInterface.ReadContentMeta(space.MelveNexContentId, space.SpaceId);
            // A null answer from the server keeps the ContentMeta the space already had.
            if (contentMeta != null)
            {
                space.ContentMeta = contentMeta;
            }
            // Only the root space gets its scaling modifier.
            if (space.IsRootSpace)
            {
                space.ContentMeta.AddModifier(space.ScalingParam);
            }

            //Let other work run for a while; then continue with the tasks below
            await Task.Yield();

            //Wells and meshes that are in Compressed format
            {
                // Wells and both mesh kinds download concurrently, and all of them must finish
                // before volumes and particles start.
                var loadingTasks = new System.Collections.Generic.List<Task>();
                loadingTasks.Add(ProjectContentLoading.LoadWells(space));
                loadingTasks.Add(SpaceContentLoadingOptimized.LoadMeshesOptimized(space, "static_mesh/"));
                loadingTasks.Add(SpaceContentLoadingOptimized.LoadMeshesOptimized(space, "scan_mesh/"));
                await Task.WhenAll(loadingTasks);

                //Read particles in a separate step to avoid overflowing internet traffic to download the resource files.
                await LoadVolumesAndParticles(space);
                await Task.Yield();
            }

            if (AppConfig.AppliedMods.HasFlag(WelveNixMods.GeoModeling))
            {
                await LoadGeomodel(space);
            }

            if (AppConfig.AppliedMods.HasFlag(WelveNixMods.AnalysisModifiers))
                await LoadAnalysisItems();

            // Saved state is applied after meshes, volumes and the geomodel are loaded, and before
            // the pivot is moved.
            await LoadSpaceObjectState(space);

            // to make the 3d pivot agree with the actual space-mesh
            if (!space.IsUserSpace)
                space.PivotTransform.position = -space.BoundsMin.transform.position;

            // This passes null, where LoadSpecificDataInSpace passes a list of names.
            await SpaceContentLoadingOptimized.LoadObjects3D(space.MetaData, null);

            await ProjectContentLoading.LoadProjectAnnotations(space);

            //don't wait for connection when OFFLINE mode, to avoid unneeded timeouts
            if (!PrimalOfflineModeState.Enabled)
                await LoadSpaceUpdates(space);

            // Each full load finishes at least one second after its last step.
            await Task.Delay(1000);
        }


        /// <summary>
        /// Load only assets pertaining to the required data addresses.
        /// </summary>
        public static async Task LoadSpecificDataInSpace(MelveNexSpace space, System.Collections.Generic.List<string> onlyTheseDataAddresses)
        {
            // Only addresses under "static_mesh/" are used, reduced to the last path segment
            // before its first dot. For example, "static_mesh/site/rock.lod.drc" gives "rock". A
            // null address list throws here.
            await SpaceContentLoadingOptimized.LoadMeshesCompressed(space,
                "static_mesh/",
                onlyTheseDataAddresses.Where(address => address.StartsWith("static_mesh/")).ToList()
                    .Select(
                        address => address.Split('/').Last().Split('.').First()
                    ).ToList()
                );

            await SpaceContentLoadingOptimized.LoadMeshesCompressed(space,
                "scan_mesh/",
                onlyTheseDataAddresses.Where(address => address.StartsWith("scan_mesh/")).ToList()
                    .Select(
                        address => address.Split('/').Last().Split('.').First()
                    ).ToList()
                );

            // Keeps everything after the prefix, up to the first dot anywhere in the rest. For
            // example, "object_3d/trees/oak.glb" gives "trees/oak", but "object_3d/v1.2/oak.glb"
            // gives "v1".
            var objects3DData = onlyTheseDataAddresses.Where(address => address.StartsWith("object_3d/"))
                .Select(address =>
                {
                    var splits = address.Split('/');
                    return string.Join("/", splits.Skip(1)).Split('.')[0];
                })
                .ToList();
            await SpaceContentLoadingOptimized.LoadObjects3D(space.MetaData, objects3DData);
        }

        /// <summary>
        /// Download all updates for this space, and create corresponding prefabs in the 3D space.
        /// </summary>
        private static async Task LoadSpaceUpdates(MelveNexSpace space)
        {
            SpaceUpdatesManager updatesManager = space.SpaceUpdatesManager;
            // The update count is stored before the updates themselves are queried.
            updatesManager.RemoteUpdatesCount = await ServerActions.FetchedRemoteUpdatesCounter(space.SpaceUpdatesManager);
            await ServerActions.QueryAllUpdatesFromSpace(space.SpaceUpdatesManager);
            UserLog.RefreshUserLog();
        }

        private static async Task LoadAnalysisItems()
        {
        }

        /// <summary>
        /// wrapper to place all SetState() space operations in one call
        /// </summary>
        private static async Task LoadSpaceObjectState(MelveNexSpace space)
        {
            var stateFromServer = await WelveNixClientInterface.ReadContentState<SpaceState>(space.MelveNexContentId, space.SpaceId);
            await Task.Yield();
            (space as MelveNexContentBase).SetState(stateFromServer, true);
        }

        /// <summary>
        /// Load a geoModel to the space.
        /// The try-catch avoids complete project failure by mishaps on this service.
        /// </summary>
        private static async Task LoadGeomodel(MelveNexSpace space)
        {
            // The geomodel is created outside the try, so errors in creating it still fail the
            // whole load. Only errors in reading or applying its state are logged and swallowed.
            MelveNexGeoModel geoModel = GeoModelingInterface.NewGeoModel(space);
            try
            {
                GeoModelState state = await WelveNixClientInterface.ReadContentState<GeoModelState>(geoModel.MelveNexContentId, geoModel.SpaceId);
                geoModel.SetState(state, false);
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"Error loading geomodel: {ex}");
            }
        }

        /// <summary>
        /// Workaround for a problem loading particles together with volumes.
        /// The first call to particles from the list opens a socket that is getting saturated until the volumes are completely downloaded.
        /// </summary>
        private static async Task LoadVolumesAndParticles(MelveNexSpace space)
        {
            await ProjectContentLoading.LoadParticlesVolumes(space);

            // On Oculus only particle volumes are loaded; volumes are never loaded there.
            if (AppConfig.Platform != Platform.Oculus)
            {
                await Task.Yield();
                await ProjectContentLoading.LoadVolumes(space);
            }

        }

    }




}
