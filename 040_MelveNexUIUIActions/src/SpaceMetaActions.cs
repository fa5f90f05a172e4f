/*
 * Deletes a project space on the server and refreshes the explorer's list of available projects.
 * The selection-based entry point hands the selected metadata to the metadata overload. That
 * overload unloads a loaded space and then passes its available-project item on to the item
 * overload, which performs the checked delete.
 */
using MelveNex.API.Content.Allocation;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using UnityEngine;

namespace MelveNex.UI.UIActions
{
    public static class SpaceMetaActions
    {
	    public static void DeleteSpaceOnServerAndUpdateExplorer(AvailableProjectItem availableSpace)
	    {
		    // Deletion is refused, with only an error logged, while the space id is still among
		    // the user space's down-tree ids.
		    if (MelveNexHierarchy.UserSpace.DownTreeSpaceIds.Contains(availableSpace.SpaceId))
		    {
			    Debug.LogError("Cannot delete an available space while it is loaded.");
			    return;
		    }

		    UserAPI.DeleteProjectOnServer(availableSpace);

		    UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
		    
		    // Selection moves to the last entry of AvailableProjects.List, with the count read
		    // after the delete and refresh.
		    UIToolkitElements.ExplorerAvailableProjectsList.SetSelection( AvailableProjects.List.Count - 1 );
	    }

	    public static void DeleteSpaceOnServerAndUpdateExplorer(SpaceMetaData spaceMeta)
	    {
		    if (spaceMeta.Space is { Loaded: true })
		    {
			    Workspace.UnloadSpace(spaceMeta.Space, true);
		    }

		    DeleteSpaceOnServerAndUpdateExplorer(spaceMeta.AvailableProjectItem);
	    }

	    public static void DeleteSelectedAvailableSpaceOnServerAndUpdateExplorer()
	    {
		    var spaceMeta = GlobalSelector.SelectedSpaceMetaData;
		    
		    DeleteSpaceOnServerAndUpdateExplorer(spaceMeta);
	    }

    }
}
