/*
 * Static helpers load and unload spaces in the workspace and keep the explorer GUI in step with
 * what is loaded. Unloading always pushes pending server changes, then disconnects multiplayer,
 * and only then asks the workspace to drop the space. Loading is guarded by the shared
 * LoadedSpaces state: one root space at a time outside dev mode, and no load while another is
 * running, tracked by the CurrentlyLoadingAnySpace flag. After a load, the GUI is rebuilt, and the
 * space can be selected, zoomed to, checked for oversized meshes and validated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Server;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.SpacesHelper;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.UIActions.Dynamic.Explorer;
using WelveNia.Container.Advanced;
using UnityEngine;
using Platform = MelveNex.Core.Data.Platform;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsWorkspace
    {
        /// <summary>
        /// The tree is copied with ToArray so the loop walks a fixed list even if unloading changes
        /// the hierarchy. Spaces are unloaded one at a time, and each unload runs its own server
        /// sync and disconnect, so with three child spaces SyncAllNow runs three times.
        /// </summary>
        public static async Task RemoveAllProjects(bool syncStateWithServer = false)
        {
            MelveNexSpace[] childSpaces = MelveNexHierarchy.UserSpace.DownTreeSpaces.ToArray();
            
            foreach (MelveNexSpace childSpace in childSpaces)
            {
                await UnloadSpace(childSpace, syncStateWithServer);
                await Task.Yield();
            }
            
        }
        
        /// <summary>
        /// The task is discarded, so an exception thrown by UnloadSpace is not observed here.
        /// </summary>
        public static void UnloadSelectedSpace()
        {
            if (!GlobalSelector.ASpaceIsSelected)
            {
                Debug.LogError("No space is selected.");
                return;
            }

            MelveNexSpace space = GlobalSelector.LastSelectedSpace;
            
            // The user space is the root of the hierarchy and is refused rather than unloaded.
            if (space.IsUserSpace)
            {
                Debug.LogError("Cannot remove the user space.");
                return;
            }

            _ = UnloadSpace(space);
        }
        
        /// <summary>
        /// Order matters here: pending changes are synced before multiplayer disconnects, and both
        /// finish before the workspace drops the space. syncStateWithServer is only passed through
        /// to Workspace.UnloadSpace.
        /// </summary>
        public static async Task UnloadSpace(MelveNex.Core.Data.MelveNexContent.MelveNexSpace space, bool syncStateWithServer = false)
        {
            await ServerSyncerComponent.SyncAllNow();
            await MultiplayerAPI.Disconnect();
            await Workspace.UnloadSpace(space, syncStateWithServer);
        }
        
        public static async Task UnloadSpace(Core.Data.RemoteContent.SpaceMetaData spaceMeta, bool syncStateWithServer = false)
        {
            // A null result means the metadata matches no loaded space, which is logged rather
            // than thrown.
            MelveNexSpace space = Workspace.GetLoadedSpace(spaceMeta);
            
            if (space == null)
            {
                Debug.LogError("No space with ID " + spaceMeta.SpaceId + " is loaded.");
                return;
            }

            await UnloadSpace(space, syncStateWithServer);
        }
        
        /// <summary>
        /// Every rejection before the flag is set throws without touching CurrentlyLoadingAnySpace,
        /// so a refused call cannot clear the flag of a load already running.
        /// </summary>
        internal static async Task<MelveNexSpace> LoadSpace(SpaceMetaData spaceMetaData, MelveNexSpace parentSpace, bool hide, bool select, bool zoom)
        {
            if (spaceMetaData == null)
                throw new ArgumentNullException(nameof(spaceMetaData));
            if (Core.GlobalAppState.LoadedSpaces.IsLoaded(spaceMetaData))
                throw new Exception($"Space {spaceMetaData.RemoteName} is already loaded.");

            // A second root space may only be loaded when the Dev mod flag is applied.
            if (Core.GlobalAppState.LoadedSpaces.AnySpaceIsLoaded && !AppConfig.AppliedMods.HasFlag(WelveNixMods.Dev))
            {
                Core.GlobalAppState.UserLog.AddMessage("Previously loaded space must be unloaded before loading another.");
                throw new Exception("Having multiple root spaces loaded simultaneously is only allowed in dev mode.");
            }
            
            if(Core.GlobalAppState.LoadedSpaces.CurrentlyLoadingAnySpace)
            {
                Core.GlobalAppState.UserLog.AddMessage("Wait until current space is done loading before loading another..");
                throw new Exception("Cannot load space while another is loading.");
            }
            
            // The flag is set before the try block, and the finally block resets it on success and
            // on failure alike.
            Core.GlobalAppState.LoadedSpaces.CurrentlyLoadingAnySpace = true;
            
            try
            {
                if (spaceMetaData == null)
                    throw new ArgumentNullException(nameof(spaceMetaData));
                
                if (spaceMetaData.AvailableProjectItem.IsDeleted)
                {
                    Debug.LogError($"Cannot load space {spaceMetaData.RemoteName} because it is deleted.");
                    Core.GlobalAppState.UserLog.AddMessage($"Cannot load space {spaceMetaData.RemoteName} because it is deleted.");
                    throw new Exception($"Cannot load space {spaceMetaData.RemoteName} because it is deleted.");
                }

                if (SyncingState.RefreshingMetaData)
                    throw new Exception("Cannot load space while meta data is refreshing");
                
                // The Task.Yield calls between steps hand control back to the caller between GUI
                // rebuild, selection and camera focus.
                MelveNexSpace loadedSpace = await Workspace.LoadSpace(spaceMetaData, parentSpace, hide);

                await Task.Yield();
                await UpdateGUIWithSpaceContent(loadedSpace);
                await Task.Yield();
                
                if (select)
                    await SelectionAPI.SelectContent(loadedSpace);

                await Task.Yield();
                // The second argument is true only when the platform is Mobile.
                if (zoom)
                    await CameraActions.FocusWorldInteractable(loadedSpace.WorldInteractableData, AppConfig.Platform == Platform.Mobile);

                Core.GlobalAppState.UserLog.AddMessage($"Loaded space: {spaceMetaData.RemoteName}");
                Debug.Log($"Loaded space {spaceMetaData.RemoteName} with space ID {spaceMetaData.SpaceId}");
                
                // The mesh warning needs all four conditions: the popup setting is on, the Debug
                // mod is applied, no tutorial is active and the space is not the flagged special
                // space.
                if (Core.GlobalAppState.GlobalSettingsState.AppliedInstance.GUIContent.ShowPopUpOneSidedMesh.Value
                    && AppConfig.AppliedMods.HasFlag(WelveNixMods.Debug) 
                    && !PrimalGuidesState.TutorialIsActive
                    && !spaceMetaData.Is2023MerryChristmasSpace)
                {
                    ShowOneSidedMeshWarnings(loadedSpace);
                    await Task.Yield();
                }

                await Task.Delay(100);
                
                // Validation runs after a 100 ms delay, on the space that is about to be returned.
                SpaceValidator.ValidateSpace(loadedSpace);

                await Task.Yield();

                return loadedSpace;
            }
            catch (Exception e)
            {
                Debug.LogError($"Error loading space {spaceMetaData.RemoteName} with space ID {spaceMetaData.SpaceId}.");
                Debug.LogException(e);
                // A bare throw rethrows the same exception with its original stack trace, after
                // the space name and ID are logged.
                throw;
            }
            finally
            {
                Core.GlobalAppState.LoadedSpaces.CurrentlyLoadingAnySpace = false;
            }
        }

        /// <summary>
        /// Meshes with 100000 or more vertices are collected, and their names are joined with " and
        /// ". For example, A with 120000, B with 50000 and C with 100000 vertices give "A and C"
        /// and the plural message for 2 meshes. A single match uses the singular text.
        /// </summary>
        private static void ShowOneSidedMeshWarnings(MelveNexSpace space)
        {
            List<MelveNexStaticMeshData> meshesTooLarge = new List<MelveNexStaticMeshData>();

            string names = "";
            
            foreach (MelveNexStaticMeshData child in space.Contents.StaticMeshes)
            {
                if (child.VertexCount >= 100000)
                {
                    meshesTooLarge.Add(child);
                    names += (!names.Equals("") ? " and " : "") +  child.Name;
                }
            }

            if (meshesTooLarge.Count > 0)
            {
                string message = meshesTooLarge.Count > 1
                    ? $"The {meshesTooLarge.Count} meshes named {names} are too large to make them double sided. This will cause that only one side of each mesh will be interactable. For each mesh, you can change the side on the inspector under the option <b>Invert Mesh</b>."
                    : $"The mesh named {names} is too large to make it double sided. This will cause that only one side of the meshes will be interactable. You can change the side on the inspector under the option <b>Invert Mesh</b>.";
                
                // Accept saves the applied settings. The checkbox stores the inverse of its value,
                // so ticking "Do not show" sets ShowPopUpOneSidedMesh to false.
                new PopupFloatingWindow("Large Mesh Warning", message, "Accept", null, () => { API.App.Routines.Settings.SettingsAPI.SaveAppliedSettings(); }, null, "Do not show this message again",
                    (newValue)=> Settings.SettingsControlBindings.GUIBoundSettings.GUIContent.ShowPopUpOneSidedMesh.Value = !newValue );
                
                // The same names are also recorded as a warning-level space issue, independent of
                // the popup.
                Core.GlobalAppState.SpaceIssues.Add(new AppIssue($"{names} is too large to make them double sided.", IssueSeverity.Warning));
            }
        }

        public static async Task UpdateGUIWithSpaceContent(MelveNexSpace rootSpace)
        {
            RecursiveUpdateSpaceContent(rootSpace);
            await Task.Yield();
        }
        
        /// <summary>
        /// A space with no explorer element gets a new one and returns at once; its children are
        /// not visited in that branch. Otherwise the lists are rebuilt, and the same check is
        /// applied depth-first to every child space.
        /// </summary>
        internal static void RecursiveUpdateSpaceContent(MelveNexSpace space)
        {
            if (space.ExplorerVisualElement == null)
            {
                space.ExplorerVisualElement = GUIDynamicExplorer.InstantiateExplorerGUI(space);
                return;
            }

            space.ExplorerVisualElement.RebuildListViews();
            // A folded list is out of the tree that RebuildListViews queries: new meshes (a DXF's,
            // an OMF's) are listed as an OBJ import lists its own.
            UIToolkitInterface.RefreshExplorerProjectContentListView(space, MelveNexContentType.StaticMesh);

            foreach (MelveNexSpace childSpace in space.Contents.Spaces)
            {
                RecursiveUpdateSpaceContent(childSpace);
            }
            
        }
    }
}
