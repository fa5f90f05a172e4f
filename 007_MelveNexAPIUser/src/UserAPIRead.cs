using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;

namespace MelveNex.API.User
{
    /// <summary>
    /// Reads the user's list of spaces and the spaces' meta data from the server into the app
    /// state, keeping the list's item instances so views bound to them stay valid.
    /// </summary>
    internal static class UserAPIRead
    {
        /// <summary>
        /// Refills the inspector's list of who has access to the space.
        /// </summary>
        public static void UpdateUsersWithAccessList(SpaceMetaData spaceMetaData)
        {
            GlobalUIToolKitList.UsersWithAccessList.Clear();
            GlobalUIToolKitList.UsersWithAccessList.AddRange(spaceMetaData.AvailableProjectItem.SpacePermissions);
            UIToolkitElements.UsersWithAccessList.Rebuild();
        }

        /// <summary>
        /// Takes the server's order; known items are updated in place, deleted ones are dropped and
        /// a space being created (not yet on the server) stays first. Skipped while the list is
        /// being posted.
        /// </summary>
        public static async Task SyncAvailableProjects(AvailableProjectItem tempNewSpace)
        {
            if (SyncingState.PostingAvailableSpaces || SyncingState.SyncingAvailableSpaces)
            {
                return;
            }

            SyncingState.SyncingAvailableSpaces = true;
            try
            {
                List<AvailableProjectItem> serverList = await WelveNixClientInterface.GetAvailableProjects();
                var merged = new List<AvailableProjectItem>();
                if (tempNewSpace != null)
                {
                    merged.Add(tempNewSpace);
                }

                foreach (AvailableProjectItem serverItem in serverList.Where(item => item != null && !item.IsDeleted))
                {
                    if (merged.Any(item => item.SpaceId == serverItem.SpaceId))
                    {
                        continue;
                    }

                    AvailableProjectItem known = AvailableProjects.FirstWithIdOrNull(serverItem.SpaceId);
                    if (known != null)
                    {
                        known.OverrideFieldsWith(serverItem);
                        known.ThumbnailId = serverItem.ThumbnailId;
                        known.IsDeleted = serverItem.IsDeleted;
                        merged.Add(known);
                    }
                    else
                    {
                        merged.Add(serverItem);
                    }
                }

                AvailableProjects.List.Clear();
                AvailableProjects.List.AddRange(merged);
                UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
            }
            finally
            {
                SyncingState.SyncingAvailableSpaces = false;
            }
        }

        /// <summary>
        /// The meta of a loaded space is the loaded one (unless fresh is asked for), so selection
        /// and unloading act on the same object. A fetched meta is linked to the list's item.
        /// </summary>
        public static async Task<SpaceMetaData> GetProjectMetaData(AvailableProjectItem item, bool fresh)
        {
            if (!fresh)
            {
                SpaceMetaData loadedMeta = MelveNexHierarchy.LocalSpace(item.SpaceId)?.MetaData;
                if (loadedMeta != null)
                {
                    return loadedMeta;
                }
            }

            SyncingState.RefreshingMetaData = true;
            SpaceMetaData spaceMetaData;
            try
            {
                spaceMetaData = await WelveNixClientInterface.GetProjectMetaData(item.SpaceId);
            }
            finally
            {
                SyncingState.RefreshingMetaData = false;
            }

            if (spaceMetaData == null)
            {
                return null;
            }

            if (spaceMetaData.AvailableProjectItem != null && !ReferenceEquals(spaceMetaData.AvailableProjectItem, item))
            {
                item.OverrideFieldsWith(spaceMetaData.AvailableProjectItem);
                item.IsDeleted = spaceMetaData.AvailableProjectItem.IsDeleted;
            }

            spaceMetaData.AvailableProjectItem = item;
            spaceMetaData.SpaceExtent ??= new SpaceExtent();
            spaceMetaData.Addresses ??= new SpaceContentDataAddresses();
            return spaceMetaData;
        }
    }
}
