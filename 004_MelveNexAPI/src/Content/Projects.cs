/*
 * Imports OBJ and glTF meshes into a space, derives the space extent from its static meshes and
 * switches a root space between real and project scale. Imports go through LoadSurface: the meshes
 * join the space's contents, the extent is filled in only while it is still the default, and then
 * each mesh is spawned and its state read from the server. When a whole space's extent is
 * recomputed, the metadata is posted and the space is unloaded and loaded again. A shared
 * placeholder object holds the camera pose across a scale change, and it is detached from any
 * space that is about to unload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Modification;
using MelveNex.API.Selection;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.ImportingParametersSchema;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.SpacesHelper;
using MelveNex.Modules.TexturedMesh;
using MelveNex.Modules.UIToolkitMelveNex;
using UnityEngine;

namespace MelveNex.API.Content
{
    public static class Projects
    {
        /// <summary>
        /// Empty object parented to a space during GoToScaleMode, so it records the camera pose in
        /// that space's frame and follows the space as it is rescaled.
        /// </summary>
        static readonly GameObject CameraPlaceholder;
        static readonly Transform CameraTransform;

        /// <summary>
        /// Runs once, on first use of the class, so the main camera must exist by then. The unload
        /// handler takes the placeholder off a space before that space goes away, and it clears the
        /// space issues on every unload.
        /// </summary>
        static Projects()
        {
            CameraTransform = MelveNexScene.MainCamera.transform;
            CameraPlaceholder = new GameObject("MelveNex Temporary Camera Placeholder");
            Workspace.ActionBeforeUnloadSpace += space =>
            {
                if (CameraPlaceholder.transform.IsChildOf(space.Transform))
                {
                    CameraPlaceholder.transform.SetParent(null);
                }
                SpaceIssues.ClearIssues();
            };
        }

        public static async Task<List<MelveNexStaticMeshData>> LoadObjFromDisk(ImportObjParams importObjParams, MelveNexSpace localSpace)
        {
            // Without a target space nothing is read from disk; the user gets a red log message
            // and the caller gets null.
            if (localSpace == null)
            {
                UserLog.AddMessage("<color=red>Select a space to import the mesh into</color>");
                return null;
            }
            
            var melveNexMeshes = TexturedMeshInterface.ObjFromDiskToMelveNexMesh(importObjParams);

            return await LoadSurface(localSpace, melveNexMeshes);
        }

        public static async Task<List<MelveNexStaticMeshData>> LoadGltfFromDisk(ImportGltfParams importGltfParams, MelveNexSpace localSpace)
        {
            if (localSpace == null)
            {
                UserLog.AddMessage("<color=red>Select a space to import the mesh into</color>");
                return null;
            }
            
            var melveNexMeshes = TexturedMeshInterface.GltfFromDiskToMelveNexMesh(importGltfParams);
            
            return await LoadSurface(localSpace, melveNexMeshes);
        }
        
        private static async Task<List<MelveNexStaticMeshData>> LoadSurface(MelveNexSpace localSpace, List<MelveNexStaticMeshData> melveNexStaticMeshes)
        {
            // A null list from the importer means nothing was converted, so nothing is added or
            // spawned.
            if (melveNexStaticMeshes == null)
                return null;
            
            // Added before the extent step and the spawn; the extent step below uses only this
            // list, not every mesh in the space.
            localSpace.Contents.AddRange(melveNexStaticMeshes);

            await CalculateDefaultExtentIfNeeded(localSpace, melveNexStaticMeshes);
            
            var meshes = await BuildObjMeshesSurface(localSpace, melveNexStaticMeshes, doubleSided: false);

            UIToolkitInterface.RefreshExplorerProjectContentListView(localSpace, MelveNexContentType.StaticMesh);

            return meshes;
        }

        /// <summary>
        /// The extent is recomputed from all static meshes and the whole space reloaded only when
        /// the extent is still the default and the space holds at least one static mesh; otherwise
        /// this returns at once.
        /// </summary>
        internal static async Task CalculateDefaultExtentIfNeeded(MelveNexSpace space)
        {
            bool isExtentDefault = space.MetaData.SpaceExtent.ExtentIsDefault;
            bool containsMeshes = space.Contents.StaticMeshes.Count != 0;
            
            if (isExtentDefault & containsMeshes)
            {
                OtherVolatileState.ASpaceIsLoading = false;
                await CalculateProjectExtentAndReload(space);
                await Task.Yield();
            }
        }

        /// <summary>
        /// The extent goes out with the metadata before the unload, so the reload reads the new
        /// extent from that same metadata.
        /// </summary>
        public static async Task CalculateProjectExtentAndReload(MelveNexSpace space)
        {
            await SetProjectExtentFromProjectContent(space);
            await Task.Yield();
            await ReloadSpaceProgramatically(space);
        }

        /// <summary>
        /// Import variant: fills the extent from just the newly imported meshes and does not
        /// reload, because LoadSurface spawns those meshes right after.
        /// </summary>
        private static async Task CalculateDefaultExtentIfNeeded(MelveNexSpace space, List<MelveNexStaticMeshData> meshData)
        {
            if (space.MetaData.SpaceExtent.ExtentIsDefault)
            {
                OtherVolatileState.ASpaceIsLoading = false;
                await SetProjectExtentFromProjectContent(space, meshData);
                await Task.Yield();
            }
        }

        private static async Task SetProjectExtentFromProjectContent(MelveNexSpace space, List<MelveNexStaticMeshData> meshData = null)
        {
            // With no list given, every static mesh of the space is used.
            meshData ??= space.Contents.StaticMeshes;

            var projectMeta = space.MetaData;

            if (projectMeta.SpaceId != space.MetaData.SpaceId)
            {
                UserLog.AddMessage("Local selected project is different that the server selected project.");
                return;
            }

            // Six entries, all NaN at the start; each mesh's extent is merged into this array in
            // turn. With no meshes, the stored ServerExtent stays six NaN values.
            float[] extent = {float.NaN, float.NaN, float.NaN, float.NaN, float.NaN, float.NaN};

            foreach (var melveNexMesh in meshData)
            {
                // Meshes are handled one after another, each awaited before its merge.
                var meshExtent = await SpacesHelperInterface.UpdateExtentFromMelveNexMesh(space, melveNexMesh);
                SpacesHelperInterface.CompareNewExtentBoundariesWithPrevious(extent, meshExtent);
            }

            // The merged extent is stored and the bounding box set before the metadata is posted.
            projectMeta.SpaceExtent.ServerExtent = extent;
            space.SetBoundingBox();
            await WelveNixClientInterface.PostProjectMetaData(space.MetaData);
        }

        /// <summary>
        /// LoadSpace builds a space from the same metadata, so the object passed in is the unloaded
        /// one, not the one shown afterwards.
        /// </summary>
        private static async Task ReloadSpaceProgramatically(MelveNexSpace space)
        {
            await Workspace.UnloadSpace(space);
            await Task.Yield();
            var loadedSpace = await Workspace.LoadSpace(space.MetaData);
            await Workspace.GUIFromLoadedSpacesBuilder(loadedSpace);
        }
        
        /// <summary>
        /// Find root space for the passed space
        /// </summary>
        /// <param name="space"></param>
        /// <returns></returns>
        [System.Obsolete("User space.RootSpace")]
        public static MelveNexSpace GetRootSpace(MelveNexSpace space)
        {
            // Follows ParentSpace links until a space reports IsRootSpace; a space that is already
            // root is returned as is.
            var rootSpace = space;
            while(!rootSpace.IsRootSpace)
            {
                rootSpace = rootSpace.ParentSpace;
            }

            return rootSpace;

        }
        
        public static void RenameProject(SpaceMetaData spaceMetaData, string newProjectName)
        {
            SpacesHelperInterface.RenameProject(spaceMetaData, newProjectName);           
        }

        public static void SetExtentItem(SpaceMetaData spaceMetaData, int extentElement, string newExtentValue)
        {
            SpacesHelperInterface.SetExtentItem(spaceMetaData, extentElement, newExtentValue);
        }

        public static void SetExtentToDefault(SpaceMetaData spaceMetaData)
        {
            SpacesHelperInterface.SetExtentToDefault(spaceMetaData);
        }

        public static void SetSpaceToRealScale(MelveNexSpace melveNexSpace, bool syncStateWithServer = false)
        {
            // Inverts the project scale; for example, a ProjectScale of 0.01 gives a scale of 100.
            var scaleToRevert = 1 / melveNexSpace.ProjectScale;
            GameObjectManipulation.SetScale(melveNexSpace, scaleToRevert, syncStateWithServer);
        }
        
        public static void SetSpaceToProjectScale(MelveNexSpace melveNexSpace, bool syncStateWithServer = false)
        {
            // Scale 1 is the project scale, since real scale is reached by applying 1 /
            // ProjectScale.
            var projectScaleValue = 1;
            GameObjectManipulation.SetScale(melveNexSpace, projectScaleValue, syncStateWithServer);
        }

        /// <summary>
        /// Keeps the camera in place relative to the space while the root space is rescaled: the
        /// camera pose is copied onto the placeholder parented to the selected space, the root is
        /// rescaled, and on desktop the camera then takes the placeholder's new world pose.
        /// Selection moves to the root for the change and returns to the original space at the end.
        /// </summary>
        public static async Task GoToScaleMode(MelveNexSpace space, ProjectScaleMode scaleMode)
        {
            var originallySelectedSpace = space;
            
            CameraPlaceholder.transform.SetParent(originallySelectedSpace.Transform);
            CameraPlaceholder.transform.SetPositionAndRotation(CameraTransform.position, CameraTransform.rotation);
            var rootSpace = originallySelectedSpace.RootSpace;
            if (rootSpace != originallySelectedSpace)
            {
                await SelectionAPI.SelectContent(rootSpace);
            }

            rootSpace.ProjectScaleMode = scaleMode;

            App.Routines.Settings.SettingsApplication.Apply(SettingsAppState.AppliedSettings.Camera);
            
            switch (scaleMode)
            {
                case ProjectScaleMode.FixedRealScale:
                    SetSpaceToRealScale(rootSpace);
                    break;
                case ProjectScaleMode.ProjectScale:
                    SetSpaceToProjectScale(rootSpace);
                    break;
                // Other modes only log a warning, but the mode has already been stored on the root
                // space.
                default:
                    Debug.LogWarning($"Unexpected scale mode {scaleMode}");
                    break;
            }

            switch (AppConfig.Platform)
            {
                case Platform.Desktop:
                    CameraTransform.SetPositionAndRotation(CameraPlaceholder.transform.position,
                        CameraPlaceholder.transform.rotation);
                    break;
                default:
                    Debug.LogWarning($"Camera repositioning after going to real scale is not yet implemented on platform {AppConfig.Platform}");
                    break;
            }

            if (rootSpace != originallySelectedSpace)
            {
                await SelectionAPI.SelectContent(originallySelectedSpace);
            }
        }

        /// <summary>
        /// Set the last selected space to real scale
        /// </summary>
        public static void SetSpaceToRealScale() =>
            SetSpaceToRealScale(GlobalSelector.LastSelectedSpace);
        
        /// <summary>
        /// Set the last selected space to project scale
        /// </summary>
        public static void SetSpaceToProjectScale() =>
            SetSpaceToProjectScale(GlobalSelector.LastSelectedSpace);

        public static void RemoveContent(MelveNexContentBase content) => content.RemoveThisContentFromSpace();

        /// <summary>
        /// Adds the fixed child id to the last selected space's metadata and posts that metadata;
        /// no space object is created here.
        /// </summary>
        public static async Task AddSpace()
        {
            var localSpace = GlobalSelector.LastSelectedSpace;
            var newChildSpaceId = "52f88baa-c84c-4082-bbba-869ef3819004";
            
            localSpace.MetaData.Addresses.ChildrenSpacesId.Add(newChildSpaceId);
            await WelveNixClientInterface.PostProjectMetaData(localSpace.MetaData);
        }

        public static void TestGetAllSurfaces()
        {
            var loadedSurfaces = GlobalSelector.LastSelectedSpace.Contents.GetContentFromTree<MelveNexStaticMeshData>();
            Debug.Log($"Found {loadedSurfaces} surfaces");
        }

        public static void TestGetAllContentDict()
        {
            var loaded = GlobalSelector.LastSelectedSpace.Contents.DownTreeContentDictionary;
            Debug.Log($"Found {loaded} dict");
        }

        internal static async Task<List<MelveNexStaticMeshData>> BuildObjMeshesSurface(MelveNexSpace localSpace, List<MelveNexStaticMeshData> melveNexMeshes, bool doubleSided)
        {
            // Meshes are processed concurrently. For each one, the spawn, the server state read
            // and the state-changed event run in that order. The same list is returned.
            await Task.WhenAll(melveNexMeshes.Select(async meshData =>
            {
                await TexturedMeshInterface.SpawnStaticMeshAsync(meshData, localSpace, doubleSided);
                await WelveNixClientInterface.ReadIntoState(meshData);
                StaticMeshState.OnStateChanged?.Invoke(meshData.MeshState);
            }));
            
            Debug.Log($"Spawned {melveNexMeshes.Count} meshes");
            return melveNexMeshes;
        }
    }
}
