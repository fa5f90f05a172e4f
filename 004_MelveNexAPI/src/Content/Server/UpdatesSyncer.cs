/*
 * Pulls remote updates for every down-tree space of the user space concurrently, and pushes each
 * space's dirty update pages one after another. The pull sets WaitingForResponse for its whole
 * duration, which keeps ServerSyncerComponent from starting new syncs until it ends.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Updates;
using MelveNex.AppState;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.API.Content.Server
{
    public static class UpdatesSyncer
    {
        /// <summary>
        /// Async void: HotSync starts it without waiting, so network errors here mark the
        /// connection lost themselves and never reach HotSync.
        /// </summary>
        public static async void LookForRemoteUpdatesAndPullChanges()
        {
            ServerSyncerComponent.WaitingForResponse = true;
            var loadingToken = new LoadingToken("Checking for updates", false);

            try
            {
                var allSpaces = MelveNexHierarchy.UserSpace.DownTreeSpaces;
                var userSpace = MelveNexHierarchy.UserSpace;
                // With no down-tree spaces but a user space id set, only a connection check runs
                // and no pull is attempted.
                if(allSpaces.Count == 0 && userSpace.SpaceId != null)
                {
                    await ServerActions.CheckForConnectionBeforeASpaceIsLoaded(userSpace);
                    return;
                }

                var tasks = new List<Task>(allSpaces.Count);
                foreach (var space in allSpaces)
                {
                    tasks.Add(ServerActions.LookForUpdatesAndPull(space.SpaceUpdatesManager));
                }
                
                await Task.WhenAll(tasks);
            }
            catch (Exception e)
            {
                if (e is HttpRequestException || e is SocketException || e is TaskCanceledException)
                {
                    GlobalAppState.NetworkData.ServerConnectionLost = true;
                }
                Debug.LogException(e);
            }
            finally
            {
                // Cleared in finally, so a failed pull still lets Update schedule syncs again.
                ServerSyncerComponent.WaitingForResponse = false;
                await loadingToken.Complete();
            }
        }

        /// <summary>
        /// Exceptions are not caught here; they reach HotSync's handler.
        /// </summary>
        internal static async Task LookForLocalChangesAndPushUpdate()
        {
            var allSpaces = MelveNexHierarchy.UserSpace.DownTreeSpaces;
            foreach (var space in allSpaces)
            {
                SpaceUpdatesManager updatesMeta = space.SpaceUpdatesManager;
                // Only spaces flagged dirty are visited, and within them only dirty pages are
                // patched, one at a time. A space whose flag is clear is skipped even if one of
                // its pages is dirty.
                if (updatesMeta.SpaceUpdatesAreDirty)
                {
                    updatesMeta.SpaceUpdatesAreDirty = false;
                    GlobalAppState.UserLog.RefreshUserLog();
                    if (!updatesMeta.SyncedAtLeastOnce)
                    {
                        Debug.LogWarning("UpdatesMeta has not been synced at least once. This is could be a bug since the first sync is done when we load the space.");
                    }
                    foreach (var updatesPage in updatesMeta.UpdatesPagesArray)
                    {
                        if (updatesPage.PageIsDirty)
                        {
                            await ServerActions.PatchUpdatesPage(updatesPage, updatesMeta);
                        }
                    }
                }
            }
        }
    }
}
