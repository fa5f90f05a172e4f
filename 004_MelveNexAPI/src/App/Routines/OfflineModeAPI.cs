#nullable enable
using System;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.API.App.Routines.Mods;

namespace MelveNex.API.App.Routines
{
    /// <summary>
    /// In-app functionality to handling MelveNex's offline mode and the available spaces there.
    /// </summary>
    public static class OfflineModeAPI
    {
        public static bool AvailableOffline(string spaceId)
        {
            return DeviceData.ProjectsAvailableOffline.Contains(spaceId);
        }

        /// <summary>
        /// Keeps the app flag and the HTTP cache policy in step: while offline, requests are only
        /// answered from the cache.
        /// </summary>
        private static bool OfflineModeEnabled
        {
            get => PrimalOfflineModeState.Enabled;
            set
            {
                PrimalOfflineModeState.Enabled = value;
                NetworkData.Client.DefaultRequestHeaders.CacheControl.OnlyIfCached = value;
            }
        }

        /// <summary>
        /// Set the app in offline mode. This allows you to browse your previously cached projects.
        /// </summary>
        public static void EnterOfflineMode()
        {
            // Returns early when already offline, so mods are not re-applied and loading tokens
            // are not completed a second time.
            if (OfflineModeEnabled)
                return;

            OfflineModeEnabled = true;
            ModsAPI.ApplyMods();
            // Clears the selected space meta when entering offline mode.
            GlobalSelector.SelectedSpaceMeta = null;

            // Force fail any on-going request
            var currentLoadingTokens = OtherVolatileState.CurrentLoadingTokens.ToList();
            foreach (LoadingToken loadingToken in currentLoadingTokens)
                loadingToken.Complete();

            UserLog.AddMessage($"Entered offline mode.");
        }

        /// <summary>
        /// Try to exit offline mode.
        /// Behavior depends on whether there is a logged user.
        /// </summary>
        public static async void EnterOnlineMode()
        {
            // The finally block recomputes the mode even if the refresh-token login throws, so the
            // offline flag always reflects the outcome.
            try
            {
                if (NetworkData.ServerConnectionLost)
                    await AuthorizationAPI.LoginWithRefreshTokenFromCache();
            }
            finally
            {
                // Goes online only when a user is logged in and the server is reachable; otherwise
                // it stays offline.
                OfflineModeEnabled = !(SignedUserData.LoggedIn && !NetworkData.ServerConnectionLost);
                ModsAPI.ApplyMods();
            }
        }
    }
}
