/*
 * Switches the app between online and offline operation and manages which spaces are kept for
 * offline use. Going offline enters offline mode, syncs the project list, then repaints the
 * network panel with red offline markers and hides the account buttons. Going online clears the
 * lost-connection flag and refills the user GUI. A static flag allows only one
 * reconnect-or-offline popup at a time, and either popup button clears it. Making a space
 * available offline puts its id in a downloading set while it loads, then in the available-offline
 * set, saves the local cache and measures the always-cache size again; making it unavailable
 * undoes this.
 */
using System;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Settings;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Server.ImagesManager;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Advanced;
using MelveNex.Modules.WelveNixClient;
using UnityEngine.UIElements;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using PrimalAppState = MelveNex.Core.PrimalAppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using Cache = MelveNex.API.App.Routines.Cache;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsOfflineMode
    {
        /// <summary>
        /// Set when the popup is shown and cleared by either popup callback; while it is true,
        /// later calls to ShowReconnectOrGoOfflinePopup return early, so repeated connection
        /// failures don't stack popups.
        /// </summary>
        private static bool _showingGoOfflinePopup = false;
        
        internal static void EnterOfflineModeFromLoginPanel()
        {
            // The typed login name is stored before going offline, because
            // SetNetworkPanelInfoToOffline fills every user name label from NetworkData.UserName.
            GlobalAppState.NetworkData.UserName = UIToolkitElements.LoginUser.value;
            GoOffline();
            SettingsAPI.SaveAppliedSettings();
            UIActionsLogin.LeaveLoginPanel();
        }

        public static void GoOffline()
        {
            OfflineModeAPI.EnterOfflineMode();
            // Runs after EnterOfflineMode, so the project sync happens with offline mode already
            // entered.
            UserAPI.SyncAvailableProjects();
            SetNetworkPanelInfoToOffline();
        }
        
        public static void SetNetworkPanelInfoToOffline()
        {
            // This calls a local function declared further down, which C# allows.
            ApplyOfflineImageEverywhere();
            
            UIToolkitElements.UserInitials.text = $"<color={PrimalAppState.WelveNixColors.RedHex}>Offline</color>";

            UIToolkitElements.UserNameLabels.ForEach
                (label => label.text = GlobalAppState.NetworkData.UserName);

            UIToolkitElements.UserLicense.ForEach
                (label => label.text = "Read-Only");
            
            void ApplyOfflineImageEverywhere()
            {
                var offlineImage = MelveNexLoader.Addressable<UnityEngine.Texture2D>("icons-white/cloud-off.png");
                // The small-thumbnail class is dropped before the offline icon replaces whatever
                // thumbnail the button showed.
                UIToolkitElements.NetworkButton.RemoveFromClassList("user-thumbnail-small");
                UIToolkitElements.UserImage.ForEach(element =>
                    ImagesManager.ApplyThumbnail(element, offlineImage, false));
                ImagesManager.ApplyThumbnail(UIToolkitElements.NetworkButton.Icon, offlineImage, false);
            }

            UIToolkitElements.LatencyLabel.text = $"<color={PrimalAppState.WelveNixColors.RedHex}>N/A</color>";
            UIToolkitElements.CloudConnectionStatus.text = $"<color={PrimalAppState.WelveNixColors.RedHex}>Offline</color>";
            // All four border sides of the network icon get the same red as the offline text
            // labels.
            var color = PrimalAppState.WelveNixColors.Red;
            UIToolkitElements.NetworkButton.Icon.style.borderRightColor = color;
            UIToolkitElements.NetworkButton.Icon.style.borderBottomColor = color;
            UIToolkitElements.NetworkButton.Icon.style.borderLeftColor = color;
            UIToolkitElements.NetworkButton.Icon.style.borderTopColor = color;
            // Logout, account edit and account delete are hidden while offline; nothing in this
            // class shows them again.
            UIToolkitElements.UserPanelLogoutButton.style.display = DisplayStyle.None;
            UIToolkitElements.UserPanelAccountEditButton.style.display = DisplayStyle.None;
            UIToolkitElements.UserPanelDeleteAccountButton.style.display = DisplayStyle.None;
        }
        
        public static void GoOnline()
        {
            // The flag is reset before EnterOnlineMode, so the mode switch and FillUserGUI run
            // with the connection no longer marked as lost.
            GlobalAppState.NetworkData.ServerConnectionLost = false; 
            OfflineModeAPI.EnterOnlineMode();
            UIActionsLogin.FillUserGUI();
        }
        
        public static void ShowReconnectOrGoOfflinePopup()
        {
            if (_showingGoOfflinePopup) return;
            // No popup is needed when offline mode is already on.
            if (PrimalAppState.PrimalOfflineModeState.Enabled) return;
            // Set before the popup is built, so any call made while it is open returns at the
            // first check.
            _showingGoOfflinePopup = true;
            
            new PopupFloatingWindow(
                "Unable to get connection", 
                "Wait until you restore connection and try again or get into offline mode.", 
                "Try to reconnect.",
                "Offline Mode.",  
                () =>
            {
                _showingGoOfflinePopup = false;
                GoOnline();
            }, 
                () =>
            {
                _showingGoOfflinePopup = false;
                GoOffline();
            });
        }
        
        /// <summary>
        /// Throws SpaceIsAlreadyLoadedException if the space is loaded. The cache mode is set to
        /// Always before the early returns, so it is applied even when the space is already
        /// available offline or already downloading. A second call while a download is running
        /// returns at once without waiting for it.
        /// </summary>
        public static async Task MakeSpaceAvailableOffline(SpaceMetaData spaceMeta)
        {
            var spaceId = spaceMeta.SpaceId;
            
            if (Workspace.SpaceIsAlreadyLoaded(spaceMeta)) throw new SpaceIsAlreadyLoadedException($"Space {spaceId} is already loaded.");
            LocalCache.SetProjectCacheControlMode(spaceId, Core.Data.CacheMode.Always);
            if (OfflineModeAPI.AvailableOffline(spaceId)) return;
            if (GlobalAppState.DeviceData.ProjectsDownloadingForOfflineAvailability.Contains(spaceId)) return;
            GlobalAppState.DeviceData.ProjectsDownloadingForOfflineAvailability.Add(spaceId);
            
            MelveNex.Core.Data.MelveNexContent.MelveNexSpace space;
            try
            {
                // Two awaits run in order: project meta data is fetched from the server first,
                // then the space is loaded from it with the null and two false arguments; the load
                // may return null.
                space = await UIActionsInterface.LoadSpace
                    (await WelveNixClientInterface.GetProjectMetaData(spaceMeta.AvailableProjectItem), 
                        null, 
                        false,
                        false);
            }
            finally
            {
                // The id leaves the downloading set whether or not the load returned a space; only a
                // non-null space counts as available offline. If the load throws, the id also leaves
                // the set.
                GlobalAppState.DeviceData.ProjectsDownloadingForOfflineAvailability.Remove(spaceId);
            }
            if (space != null)
            {
                GlobalAppState.DeviceData.ProjectsAvailableOffline.Add(spaceId);    
            }
            // The cache is saved and the always-cache size measured again even when the load
            // returned null.
            LocalCache.Save();
            GlobalAppState.DeviceData.AlwaysCacheSizeInBytes = Cache.MeasureOfflineAvailableCacheSizeInBytes();
        }
        
        /// <summary>
        /// Does nothing unless the id is in the available-offline set; otherwise it switches to
        /// Smart cache mode, deletes that project's offline cache, removes the id, saves, and
        /// measures the cache size again.
        /// </summary>
        public static void MakeSpaceUnavailableOffline(SpaceMetaData spaceMeta)
        {
            if (!GlobalAppState.DeviceData.ProjectsAvailableOffline.Contains(spaceMeta.SpaceId)) return;

            UIActionsInterface.SetProjectCacheControlMode(Core.Data.CacheMode.Smart);
            Cache.DeleteOfflineAvailableCacheForProject(spaceMeta.SpaceId);
            GlobalAppState.DeviceData.ProjectsAvailableOffline.Remove(spaceMeta.SpaceId);
            LocalCache.Save();
            GlobalAppState.DeviceData.AlwaysCacheSizeInBytes = Cache.MeasureOfflineAvailableCacheSizeInBytes();
        }
    }
}
