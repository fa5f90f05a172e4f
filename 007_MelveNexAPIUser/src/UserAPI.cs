using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;

namespace MelveNex.API.User
{
    /// <summary>
    /// The user's spaces: the list of available spaces, their meta data, sharing and the space
    /// being created. Reads go through UserAPIRead, writes through UserAPIWrite.
    /// </summary>
    public static class UserAPI
    {
        /// <summary>
        /// Meta of a space the user is creating; it is listed first but not on the server until
        /// it is pushed.
        /// </summary>
        public static SpaceMetaData TempNewSpaceMetaData { get; set; }

        #region Read

        public static Task SyncAvailableProjects()
        {
            return UserAPIRead.SyncAvailableProjects(TempNewSpaceMetaData?.AvailableProjectItem);
        }

        /// <summary>
        /// fresh: fetch from the server even when the space is loaded (to compare with the loaded
        /// meta).
        /// </summary>
        public static Task<SpaceMetaData> GETProjectMetaData(AvailableProjectItem item, bool fresh = false)
        {
            if (TempNewSpaceMetaData != null && TempNewSpaceMetaData.SpaceId == item.SpaceId)
            {
                return Task.FromResult(TempNewSpaceMetaData);
            }

            return UserAPIRead.GetProjectMetaData(item, fresh);
        }

        /// <summary>
        /// For a space that may not be in the user's list (e.g. opened by a link).
        /// </summary>
        public static async Task<SpaceMetaData> GETProjectMetaData(string spaceId)
        {
            AvailableProjectItem item = AvailableProjects.FirstWithIdOrNull(spaceId);
            if (item != null)
            {
                return await GETProjectMetaData(item);
            }

            return await WelveNixClientInterface.GetProjectMetaData(spaceId);
        }

        public static void ChangeInspectorSpaceThumbnail(Texture2D thumbnail)
        {
            UIToolkitHelper.ApplyThumbnail(UIToolkitElements.ProjectThumbnail, thumbnail);
        }

        /// <summary>
        /// Fills the inspector's lists of the space: who has access, its data items and its
        /// subspaces (those among the user's available spaces).
        /// </summary>
        public static void UpdateInspectorLists(SpaceMetaData spaceMetaData)
        {
            UserAPIRead.UpdateUsersWithAccessList(spaceMetaData);
            GlobalUIToolKitList.AvailableDataList.Clear();
            GlobalUIToolKitList.AvailableDataList.AddRange(spaceMetaData.Addresses.DataAddresses);
            UIToolkitElements.AvailableDataListView.Rebuild();
            GlobalUIToolKitList.SubspacesList.Clear();
            GlobalUIToolKitList.SubspacesList.AddRange(spaceMetaData.Addresses.ChildrenSpacesId.Select(AvailableProjects.FirstWithIdOrNull).Where(item => item != null));
            UIToolkitElements.SubspacesList.Rebuild();
        }

        #endregion

        #region Order of the list

        public static void MoveToTop(string spaceId)
        {
            AvailableProjectItem item = AvailableProjects.FirstWithIdOrNull(spaceId);
            if (item == null)
            {
                Debug.LogError($"Space {spaceId} is not in the available spaces.");
                return;
            }

            MoveToTop(item);
        }

        /// <summary>
        /// Moves the space to the start of the list and posts the new order.
        /// </summary>
        public static void MoveToTop(AvailableProjectItem item)
        {
            if (!AvailableProjects.List.Remove(item))
            {
                Debug.LogError($"Space {item.SpaceId} is not in the available spaces.");
                return;
            }

            AvailableProjects.List.Insert(0, item);
            UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
            _ = PostOrderAndLog();
        }

        /// <summary>
        /// Places item right after target; at the end when target is not listed. Not posted.
        /// </summary>
        public static void MoveNextTo(AvailableProjectItem item, AvailableProjectItem target)
        {
            AvailableProjects.List.Remove(item);
            int targetIndex = AvailableProjects.List.IndexOf(target);
            AvailableProjects.List.Insert(targetIndex < 0 ? AvailableProjects.List.Count : targetIndex + 1, item);
            UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
        }

        private static async Task PostOrderAndLog()
        {
            try
            {
                await PostAvailableProjects(AvailableProjects.List);
            }
            catch (Exception e)
            {
                Debug.LogWarning("The order of the available spaces was not saved: " + e.Message);
            }
        }

        #endregion

        #region Space being created

        /// <summary>
        /// Lists a new space of the signed-in user first; it reaches the server with
        /// PushAvailableSpacesListAndSpaceMetaToServer.
        /// </summary>
        public static Task TempNewSpace()
        {
            RemoveTempNewSpaceFromAvailableList();
            var spaceMetaData = new SpaceMetaData(AvailableProjectItem.AvailableProjectItemForNewSpace());
            TempNewSpaceMetaData = spaceMetaData;
            AvailableProjects.List.Insert(0, spaceMetaData.AvailableProjectItem);
            return Task.CompletedTask;
        }

        public static void RemoveTempNewSpaceFromAvailableList()
        {
            if (TempNewSpaceMetaData == null)
            {
                return;
            }

            AvailableProjects.List.Remove(TempNewSpaceMetaData.AvailableProjectItem);
            TempNewSpaceMetaData = null;
            UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
        }

        #endregion

        #region Write

        public static Task PostAvailableProjects(List<AvailableProjectItem> availableProjects)
        {
            return UserAPIWrite.PostAvailableProjects(availableProjects);
        }

        public static Task PushAvailableSpacesListAndSpaceMetaToServer(SpaceMetaData spaceMetaData)
        {
            return UserAPIWrite.PushAvailableSpacesListAndSpaceMetaToServer(spaceMetaData);
        }

        public static Task PostProjectMetaData(SpaceMetaData spaceMetaData, WelveNixMods requiredMods = WelveNixMods.ANY)
        {
            return WelveNixClientInterface.PostProjectMetaData(spaceMetaData, requiredMods);
        }

        public static Task DeleteProjectOnServer(SpaceMetaData spaceMetaData)
        {
            return UserAPIWrite.DeleteProjectOnServer(spaceMetaData);
        }

        /// <summary>
        /// Reads the space's meta first, so the meta posted with the deletion is the full one.
        /// </summary>
        public static async Task DeleteProjectOnServer(AvailableProjectItem availableProjectItem)
        {
            await UserAPIWrite.DeleteProjectOnServer(await GETProjectMetaData(availableProjectItem));
        }

        public static Task ShareSelectedSpaceWithUser(string email)
        {
            return UserAPIWrite.ShareSelectedSpaceWithUser(email);
        }

        public static void RequestAccessToSpaceIfNotAvailable(SpaceMetaData spaceMetaData)
        {
            UserAPIWrite.RequestAccessToSpaceIfNotAvailable(spaceMetaData);
        }

        public static Task ProcessPermissions(SpaceMetaData spaceMetaData)
        {
            return UserAPIWrite.ProcessPermissions(spaceMetaData);
        }

        #endregion
    }
}
