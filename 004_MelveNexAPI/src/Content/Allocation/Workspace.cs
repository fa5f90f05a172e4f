/*
 * Loads, unloads and clones spaces under the user's root space, keeping the hierarchy, the
 * LoadedSpaces registry, the explorer list and the user log in step. LoadSpace and
 * CloneSelectedSpace each refuse to start while another call of their own kind is running, and
 * reset that guard in a finally block. A loaded space is parented (by default to
 * MelveNexHierarchy.UserSpace), filled with data, registered, and in multiplayer the user's state
 * is pushed to the server. UnloadSpace undoes this in order: notify, deregister, clear selection,
 * detach UI, remove from parent, dispose. Later data additions go through
 * CheckIfDataHasBeenAddedAndLoad, which needs GUIFromLoadedSpacesBuilder to be assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content.Server;
using MelveNex.API.Content.Server.State;
using MelveNex.API.Content.Allocation.SpaceLoader;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.AutoUpdate;
using MelveNex.Modules.Indicators;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.SpacesHelper;
using MelveNex.Modules.StateVersioning;
using RLD;
using UnityEngine;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.API.Content.Allocation
{
    public static class Workspace
    {
        /// <summary>
        /// Set before the first await in CloneSelectedSpace and cleared in its finally block, so a
        /// failed or timed-out clone does not block later clones.
        /// </summary>
        static bool _cloning;
        /// <summary>
        /// Used both in the user messages and as the limit passed to Async.WaitUntilTrue.
        /// </summary>
        const int SecondsToWaitForClone = 60;

        /// <summary>
        /// Only feeds the warning shown when a second load is refused; reset to an empty string
        /// when the load ends.
        /// </summary>
        static string _nameOfProjectBeingLoaded;

        // Dependency injection
        public static Func<MelveNexSpace, Task> GUIFromLoadedSpacesBuilder;

        // Action ready from outside of this assembly
        public static Action<MelveNexSpace> ActionBeforeUnloadSpace;
        

        /// <summary>
        /// Checks only the spaces directly under the user's root space; with none loaded, Any
        /// returns false.
        /// </summary>
        public static bool PositionIsInsideOfAProjectBounds(Vector3 positionInWorldSpace)
        {
            return MelveNexHierarchy.UserSpace.DownTreeSpaces.Any(
                project => SpacesHelperInterface.PointIsInside(positionInWorldSpace, project)
            );
        }

        /// <summary>
        /// Does nothing when syncStateWithServer is false; callers pass the negated offline-mode
        /// flag.
        /// </summary>
        static void PushSpaceToActiveUserSpaceState(bool syncStateWithServer)
        {
            if (syncStateWithServer)
            {
                // The opened spaces are written into the user's state before it is pushed.
                MelveNexHierarchy.UserSpace.SpaceState.UnityTransformsToSerializableObject();
                PushStateAPI.PushStateToServerAndAllClients(MelveNexHierarchy.UserSpace.RootState);
            }
        }

        
        /// <summary>
        /// Being async void, callers cannot await it, and any exception it raises, including the
        /// already-cloning one, is raised on the synchronization context rather than returned to
        /// the caller.
        /// </summary>
        public static async void CloneSelectedSpace()
        {
            if (_cloning)
            {
                // Thrown before _cloning is touched, so the clone already running keeps ownership
                // of the flag.
                throw new Exception("Already cloning a space. Please wait until the current cloning process is finished.");
            }
            _cloning = true;
            
            SpaceMetaData metaOfSpaceToClone = GlobalSelector.SelectedSpaceMeta;
            
            var loadingToken = new LoadingToken($"Cloning space. This may take a while. Waiting up to {SecondsToWaitForClone} seconds for server confirmation.", true);
            UserLog.AddMessage(loadingToken);
            // Snapshot of the list size; a larger count later is taken as the sign that the server
            // has created the clone.
            int originalAvailableSpaceCount = AvailableProjects.List.Count;

            try
            {
                await WelveNixClientInterface.PostCloneSpace(metaOfSpaceToClone.SpaceId);

                
                // Each poll re-syncs the list from the server, so a count going from, say, 5 to 6
                // ends the wait; if the limit passes first, the WaitedTooLongException catch below
                // reports it.
                await Async.WaitUntilTrue(async () =>
                {
                    await MelveNex.API.User.UserAPI.SyncAvailableProjects();
                    return AvailableProjects.List.Count > originalAvailableSpaceCount;
                }, SecondsToWaitForClone);
                
                
                // Assumes the server appends the clone at the end of the list.
                var newAvailableSpace = AvailableProjects.List.Last();

                // The reorder is local until the whole list is posted back on the next line.
                MelveNex.API.User.UserAPI.MoveNextTo(newAvailableSpace,metaOfSpaceToClone.AvailableProjectItem);

                await MelveNex.API.User.UserAPI.PostAvailableProjects(AvailableProjects.List);
                
                // If the clone's metadata cannot be fetched, the original space is reselected so
                // the selection does not stay on a missing entry.
                try
                {
                    await MelveNex.API.Selection.SelectionAPI.SelectSpaceMeta(await MelveNex.API.User.UserAPI.GETProjectMetaData(newAvailableSpace));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    await MelveNex.API.Selection.SelectionAPI.SelectSpaceMeta(metaOfSpaceToClone);
                }

                UserLog.AddMessage($"Cloning finished. New space {newAvailableSpace.Name} should be next to the original in the list of available spaces.");
            }
            catch (WaitedTooLongException)
            {
                UserLog.AddMessage($"Cloning has already taken longer than {SecondsToWaitForClone} seconds. No longer waiting on server to confirm. Check the bottom of your available spaces list later.");
            }
            finally
            {
                // Runs on every exit path; exceptions other than WaitedTooLongException still
                // propagate after the flag is cleared.
                await loadingToken.Complete();
                _cloning = false;
            }
        }


        public static void LinkActiveUserToActiveWorkspace()
        {
            // Gives the root user space the signed-in user's space id.
            MelveNexHierarchy.UserSpace.SpaceId = SignedUserData.UserSpaceID;
        }


        /// <summary>
        /// A null space or one missing from LoadedSpaces returns early, before any loading token is
        /// shown.
        /// </summary>
        public static async Task UnloadSpace(MelveNexSpace space, bool syncStateWithServer = false)
        {
            if (space == null)
            {
                Debug.LogWarning("Space is null so skipping unloading");
                return;
            }

            if (!LoadedSpaces.IsLoaded(space))
            {
                Debug.LogWarning("Space is not loaded so skipping unloading");
                return;
            }
            
            var loadingToken = new LoadingToken("Unloading Space " + space.MetaData.RemoteName, true);
            UserLog.AddMessage(loadingToken);

            try
            {
                // About to throw some notifications
                ActionBeforeUnloadSpace?.Invoke(space);
                
                // Cleared before the space is removed, so the indicator is no longer pointed at a
                // space that is about to be disposed.
                IndicatorsInterface.ZoomIndicatorTarget = null;
                LoadedSpaces.Remove(space);

                await MelveNex.API.Selection.SelectionAPI.ResetSelection();

                space.ExplorerVisualElement?.RemoveFromHierarchy();
                space.ExplorerVisualElement = null;
                
                UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
                
                // Lets the continuation run later, after the list refresh, before the space leaves
                // its parent's contents and is disposed.
                await Task.Yield();
                
                space.ParentSpace.Contents.Remove(space);

                space.Dispose();
                
                if (syncStateWithServer)
                {
                    PushStateAPI.PushStateToServerAndAllClients(MelveNexHierarchy.UserSpace.SpaceState);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed; the finally block still completes the token
                // and logs "Unloaded space." even after an exception.
                Debug.LogException(e);
                UserLog.AddMessage($"Exception encountered while unloading space.");
            }
            finally
            {
                await loadingToken.Complete();
                UserLog.AddMessage("Unloaded space.");
            }
        }

        
        /// <summary>
        /// Returns null when another load is running or when loading throws; otherwise returns the
        /// new space or the one already in the hierarchy.
        /// </summary>
        public static async Task<MelveNexSpace> LoadSpace(SpaceMetaData spaceMetaData, MelveNexSpace parentSpace = null, bool hide = false)
        {
            if (OtherVolatileState.ASpaceIsLoading)
            {
                var errorMessage = $"Can only load one project at a time. Will not load {spaceMetaData.RemoteName} because {_nameOfProjectBeingLoaded} is already loading.";

                Debug.LogWarning(errorMessage);
                UserLog.AddMessage(errorMessage);
                
                return null;
            }
            
            // Set before the first await so a concurrent call sees it; the outer finally clears it
            // whatever happens.
            OtherVolatileState.ASpaceIsLoading = true;
            _nameOfProjectBeingLoaded = spaceMetaData.RemoteName;
            try
            {
            
            
            var loadingToken = new LoadingToken(spaceMetaData);
            UserLog.AddMessage(loadingToken);
            
            // Pending state is synced before the hierarchy is changed.
            await ServerSyncerComponent.SyncAllNow();

            MelveNexSpace loadedSpace = null;
            try
            {
                if(SpaceIsAlreadyLoaded(spaceMetaData))
                {
                    var errorMessage = $"Space {spaceMetaData.SpaceId} is already loaded. Skipping.";
                    Debug.LogWarning(errorMessage);
                    UserLog.AddMessage(errorMessage);
                    // The space already in the hierarchy is the one loaded (a reload while its first load runs).
                    loadedSpace = GetLoadedSpace(spaceMetaData);
                }
                else
                {
                    loadedSpace = new MelveNexSpace(spaceMetaData);
                    
                    // set visible property to false for debugging
                    if (hide)
                    {
                        loadedSpace.GameObject.SetActive(false);
                    }

                    if(parentSpace == null)
                    {
                        parentSpace = MelveNexHierarchy.UserSpace;
                    }
                
                    // Parenting happens before data loading, so the catch below must detach the
                    // space again if loading fails.
                    loadedSpace.SetParent(parentSpace);

                    await LoadSpaceAPI.LoadAllDataInSpace(loadedSpace);

                    await MelveNex.API.Content.Projects.CalculateDefaultExtentIfNeeded(loadedSpace);
                }
            }
            catch (System.Exception e)
            {
                // The half-built space is removed from its parent and disposed, and null is
                // returned; the exception is not rethrown.
                Debug.LogException(e);
                if (loadedSpace != null)
                {
                    loadedSpace.ParentSpace?.Contents.Remove(loadedSpace);
                    loadedSpace.Dispose();
                    loadedSpace = null;
                }
            }
            
            UIToolkitElementsQueries.UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();

            // Only a non-null result is registered, so a failed load leaves LoadedSpaces
            // unchanged.
            if (loadedSpace != null)
                LoadedSpaces.Add(loadedSpace);
            
            await loadingToken.Complete();
            
            // State is pushed only with the Multiplayer mod applied and no shared-space tutorial
            // active; in offline mode the call is made with false and so pushes nothing.
            if (loadedSpace != null && MelveNex.Core.Data.AppConfig.AppliedMods.HasFlag(WelveNixMods.Multiplayer) && !ServerSyncingAppState.TutorialWithSharedSpaceIsActive)
            {
                PushSpaceToActiveUserSpaceState(!PrimalOfflineModeState.Enabled);
            }

            return loadedSpace;
            }
            finally
            {
                OtherVolatileState.ASpaceIsLoading = false;
                _nameOfProjectBeingLoaded = "";
            }
        }

        /// <summary>
        /// Searches the hierarchy from the user's root space rather than the LoadedSpaces registry.
        /// </summary>
        public static bool SpaceIsAlreadyLoaded(SpaceMetaData spaceMetaData)
        {
            return SpacesHelperInterface.SpaceIsAlreadyLoaded(MelveNexHierarchy.UserSpace, spaceMetaData);
        }


        /// <summary>
        /// Same search as SpaceIsAlreadyLoaded, but returns the matching space.
        /// </summary>
        public static MelveNexSpace GetLoadedSpace(SpaceMetaData spaceMeta)
        {
            return SpacesHelperInterface.LoadedSpace(MelveNexHierarchy.UserSpace, spaceMeta);
        }


        public static async Task CheckIfDataHasBeenAddedAndLoad(MelveNexSpace space, SpaceMetaData newSpaceMetaData)
        {
            // Only the space the fetched meta describes takes its new data: the selected row may be another space's.
            if(space == null || space.SpaceId != newSpaceMetaData.SpaceId)
                return;
            
            // NOTE: We don't support changing anything but the addresses of a space at runtime.
            // We can't even rename a space at runtime. This is because we'd have to make sure the GUI is updated everywhere.
            // If you implement this, be sure to add checks for each property.
            // - MelveNexQFSW.EditorWindow.MelveNexAuthoringWindow.SetSpaceMetaData
            // - API.Selection.SelectionAPI.SelectSpaceMeta
            // etc
            
            var newAddresses = DataAddressesFunctions.AddedAddresses(space.MetaData.Addresses, newSpaceMetaData.Addresses);
            
            // Nothing is reloaded when the server reports no added addresses.
            if(newAddresses == null || newAddresses.Count == 0)
                return;

            Debug.Log("Data has changed in loaded space");
            Debug.Log($"<color=#0000ff>{newAddresses}</color>");
            
            // The whole address list is replaced, but only the added addresses are loaded next.
            space.MetaData.Addresses = newSpaceMetaData.Addresses;
            UserLog.AddMessage($"New data has been added to {space.Name}. Loading in background...");
            
            // Loading the added data runs before the GUI rebuild below, so the rebuild sees the
            // new contents.
            await SpaceLoader.LoadSpaceAPI.LoadSpecificDataInSpace(space, newAddresses);
            
            // Something new has been added so we must reprosess things like GUI etc
            await GUIFromLoadedSpacesBuilder(space);
            
            // Recomputed last, after the new data and GUI are in place.
            await MelveNex.API.Content.Projects.CalculateDefaultExtentIfNeeded(space);
        }
    }
}
