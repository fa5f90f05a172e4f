using System.Threading.Tasks;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.UI.UIActions;

namespace MelveNex.UI.Guides
{
    /// <summary>
    /// Space routines the guides share: they find, select, (re)load and unload a space by its id
    /// through the same actions the user's buttons use.
    /// </summary>
    public static class UIGuidesCommon
    {
        public static bool SpaceIsLoaded(string spaceId) => MelveNexHierarchy.SpaceIsLoaded(spaceId);

        /// <summary>
        /// Selects the loaded space, or its metadata in the remote explorer when it is not loaded.
        /// </summary>
        public static async Task SelectSpace(string spaceId)
        {
            MelveNexSpace space = MelveNexHierarchy.LocalSpace(spaceId);
            if (space != null)
            {
                await SelectionAPI.SelectContent(space);
                return;
            }

            await SelectionAPI.SelectSpaceMeta(await UserAPI.GETProjectMetaData(spaceId));
        }

        /// <summary>
        /// Loads the space fresh from its metadata. A space that is already loaded is kept as it is
        /// unless forceReloadData is set; otherwise every loaded space is unloaded first, since only
        /// one root space may be loaded at a time.
        /// </summary>
        public static async Task ReloadSpace(string spaceId, bool forceReloadData = false)
        {
            if (SpaceIsLoaded(spaceId) && !forceReloadData)
            {
                return;
            }

            await UnloadAllSpaces();
            await UIActionsInterface.LoadSpace(await UserAPI.GETProjectMetaData(spaceId));
        }

        public static async Task UnloadAllSpaces()
        {
            await UIActionsWorkspace.RemoveAllProjects();
        }
    }
}
