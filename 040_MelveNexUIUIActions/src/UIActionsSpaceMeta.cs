/*
 * Selects and deletes the server-side space entries shown in the explorer. Selecting fetches meta
 * data for a list item, selects it, downloads its thumbnail when it has an id, fills the
 * inspector, and records the parent space for adding subspaces. Deleting unloads the space if it
 * is loaded, refuses while its id is still in the user space's down tree, deletes it on the
 * server, then refreshes the list and selects the entry now at the same position.
 */
using System.Threading.Tasks;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Modules.SpacesHelper;
using MelveNex.Core.Data.GUI;
using MelveNex.AppState;
using MelveNex.UI.UIActions.Dynamic.Explorer;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsSpaceMeta
    {
        public static async Task SelectSpaceMeta(AvailableProjectItem item) =>
            await Select(await UserAPI.GETProjectMetaData(item));

        private static async Task Select(SpaceMetaData spaceMetaData)
        {
            // A null from GETProjectMetaData ends the selection with nothing changed.
            if (spaceMetaData == null) return;
            await SelectionAPI.SelectSpaceMeta(spaceMetaData);
            // GrabTexture downloads a picture the server holds for the space (once: it stores it) for the inspector.
            if (spaceMetaData.AvailableProjectItem.ThumbnailId != null)
                await SpacesHelperInterface.GrabTexture(spaceMetaData.AvailableProjectItem.ThumbnailId, spaceMetaData.SpaceId, ImageType.SpaceMetaThumbnail);
            UserAPI.ChangeInspectorSpaceThumbnail(GlobalAppState.SpaceThumbnails.GetThumbnail(spaceMetaData));
            UserAPI.UpdateInspectorLists(spaceMetaData);
            // accept-add-space adds the selected space as a subspace of the loaded space selected last.
            GUIDynamicExplorer.SelectedParentSpace = GlobalAppState.GlobalSelector.LastSelectedSpace;
        }

        public static async Task DeleteSpaceOnServerAndUpdateExplorer(SpaceMetaData spaceMeta)
        {
            if (GlobalAppState.LoadedSpaces.IsLoaded(spaceMeta))
                await Workspace.UnloadSpace(spaceMeta.Space);

            // Checked after the unload; if the id is still in the user space's down tree, the
            // server delete is skipped.
            if (MelveNexHierarchy.UserSpace.DownTreeSpaceIds.Contains(spaceMeta.SpaceId))
            {
                Debug.LogError("Cannot delete an available space while it is loaded.");
                return;
            }
            
            try
            {
                // The index is taken before deletion and the last index after it. Example: if
                // deletion shrinks a list of 5, deleting index 4 gives lastIndex 3 and reselects
                // 3, while deleting index 1 reselects 1.
                var index = AvailableProjects.List.IndexOf(spaceMeta.AvailableProjectItem);
                await UserAPI.DeleteProjectOnServer(spaceMeta);
                var lastIndex = AvailableProjects.List.Count - 1;
                var nextIndex = index > lastIndex ? lastIndex : index;
                UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
                // The selection is cleared first, so the new selection is applied from an empty
                // state even when nextIndex matches the old index.
                UIToolkitElements.ExplorerAvailableProjectsList.SetSelection(-1);
                UIToolkitElements.ExplorerAvailableProjectsList.SetSelection(nextIndex);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                // The exception is logged and rethrown, so callers still see the failure.
                throw;
            }
        }

        public static async Task DeleteSelectedAvailableSpaceOnServerAndUpdateExplorer() =>
            await DeleteSpaceOnServerAndUpdateExplorer(GlobalAppState.GlobalSelector.SelectedSpaceMeta);
    }
}
