/*
 * Drives two server sync loops once per frame. A cold sync refreshes the selected space's project
 * metadata and the available projects, then loads any added data; a hot sync drains the local push
 * queues, pushes dirty update pages and starts a pull of remote updates. Update advances both
 * timers and starts a sync only when no response is pending, the connection is up, offline mode,
 * loading and edit mode are off, and a user is signed in. Static in-progress flags keep each kind
 * to one run at a time, and the wait helpers poll them. Network exceptions from either sync set
 * ServerConnectionLost, and that same readiness check then halts further syncs.
 */
using Debug = UnityEngine.Debug;
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Server.State;
using MelveNex.API.User;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using JetBrains.Annotations;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using PrimalAppState = MelveNex.Core.PrimalAppState;

namespace MelveNex.API.Content.Server
{
    public class ServerSyncerComponent : MonoBehaviour
    {
        /// <summary>
        /// Cached by Instance after the first lookup that finds a component.
        /// </summary>
        static ServerSyncerComponent _instance;


        const float ColdInterval = 5f; // seconds
        const float BlazinglyFastInterval = 1f; // seconds
        static float _timeSinceLastColdSync;
        static float _timeSinceLastHotSync;
        static bool ColdSyncInProgress { get; set; }
        static bool HotSyncInProgress { get; set; }
        /// <summary>
        /// Set by UpdatesSyncer while a remote pull is outstanding. HotSync does not await that
        /// pull, so this flag, not HotSyncInProgress, keeps new syncs from starting until the pull
        /// ends.
        /// </summary>
        internal static bool WaitingForResponse;


        #region Debugging

        [SerializeField, UsedImplicitly]
        SpaceUpdatesManager lastSelectedSpaceSpaceUpdatesManager;

        #endregion
        /// <summary>
        /// Lets the timer checks in Update pass on the next ready frame; each sync clears it
        /// synchronously as it starts.
        /// </summary>
        static bool _skipWaitingOnTimerForThisInterval;

        /// <summary>
        /// Serialized, so the per-frame readiness result recomputed in Update shows in the
        /// inspector.
        /// </summary>
        [SerializeField]
        bool _readyToUpdate;

        public static ServerSyncerComponent Instance
        {
            get
            {
                // A null lookup result is not cached, so the search repeats on the next access.
                if (_instance is null)
                {
                    _instance = SingletonComponents.FindInstance<ServerSyncerComponent>();
                }
                
                return _instance;
            }
        }

        public static async Task SyncAllNow()
        {
            // Waits for any running syncs first, so the direct calls below do not overlap a run
            // already in progress.
            await Task.WhenAll(new []
            {
                WaitForCurrentColdSyncToComplete(),
                WaitForCurrentHotSyncToComplete()
            });
            
            // Both syncs start straight away here, skipping the readiness checks and timers that
            // Update applies.
            await Task.WhenAll(new []
            {
                Instance.ColdSync(),
                Instance.HotSync()
            });
        }

        [Obsolete]
        public static async Task WaitForNextSyncToComplete()
        {
            if (PrimalAppState.PrimalOfflineModeState.Enabled)
            {
                Debug.LogWarning("Skipping waiting for next sync because in offline mode.");
                return;
            }
            await Task.WhenAll(new[]
            {
                WaitForNextColdSyncToComplete(),
                WaitForNextHotSyncToComplete()
            });
        }

        static async Task WaitForCurrentHotSyncToComplete()
        {
            while(HotSyncInProgress)
            {
                // Polls once per yield until the flag clears, and returns at once if no hot sync
                // is running.
                await Task.Yield();
            }
        }

        static async Task WaitForCurrentColdSyncToComplete()
        {
            while(ColdSyncInProgress)
            {
                await Task.Yield();
            }
        }

        [Obsolete]
        public static void StopWaitingOnTimerForThisInterval()
        {
            _skipWaitingOnTimerForThisInterval = true;
        }
        
        void Update()
        {
            // The timers keep growing while syncing is blocked, so once every condition clears,
            // any sync whose interval has passed starts on that same frame.
            _timeSinceLastColdSync += Time.deltaTime;
            _timeSinceLastHotSync += Time.deltaTime;

            // A pending response, lost connection, offline mode, loading, edit mode or a
            // signed-out user blocks both syncs for this frame.
            _readyToUpdate = !(WaitingForResponse || 
                               GlobalAppState.NetworkData.ServerConnectionLost ||
                               PrimalAppState.PrimalOfflineModeState.Enabled || 
                               GlobalAppState.OtherVolatileState.IsLoading || 
                               AppState.ControlsState.OnEditMode ||
                               !PrimalAppState.SignedUserData.LoggedIn);
            
            if (_readyToUpdate)
            {
                // The cold sync has a fix timer for the moment
                if (_skipWaitingOnTimerForThisInterval || _timeSinceLastColdSync > ColdInterval)
                {
                    if (!ColdSyncInProgress)
                    {
                        // Fire-and-forget: the task is discarded, and ColdSync handles its own
                        // exceptions.
                        _ = ColdSync();
                    }
                }
            }

            // With IamNotAlone true the hot sync runs about every second; otherwise it keeps the
            // same five-second pace as the cold sync.
            var nextInterval = GlobalAppState.OtherVolatileState.IamNotAlone ? BlazinglyFastInterval : ColdInterval;
            if (_readyToUpdate)
            {
                // ColdSync clears the skip flag before its first await. If a cold sync started
                // above in this frame, the skip flag therefore no longer forces the hot sync here.
                if (_skipWaitingOnTimerForThisInterval || _timeSinceLastHotSync > nextInterval)
                {
                    if (!HotSyncInProgress)
                    {
                        _ = HotSync();
                    }
                }
            }
        }

        /// <summary>
        /// True unless the BlockPushRestriction mod is applied; while it is true, HotSync only
        /// pulls.
        /// </summary>
        static bool PushRestricted => !ModsAPI.ModsAreApplied(WelveNixMods.BlockPushRestriction);

        //  Sync methods are modifying the Update queue, so we don't want to have multiple syncs running at the same time
        async Task HotSync()
        {
            // The timer and skip flag are reset before the first await, so later frames see a
            // fresh interval even though HotSyncInProgress is only set after the yield.
            _skipWaitingOnTimerForThisInterval = false;
            _timeSinceLastHotSync = 0;

            try
            {
                await Task.Yield();

                HotSyncInProgress = true;
                
                // The queues are drained before the pages are scanned, because draining writes
                // consumed update buffers into update pages.
                if (!PushRestricted)
                {
                    await StateANDBlocksPusherManager.ProcessQueues();
                    await UpdatesSyncer.LookForLocalChangesAndPushUpdate();
                }

                // Not awaited: the pull continues after this method returns, guarded by
                // WaitingForResponse.
                UpdatesSyncer.LookForRemoteUpdatesAndPullChanges();
            }
            catch (Exception e)
            {
                // Only these network-type failures mark the connection lost, which stops Update
                // from scheduling further syncs; any other exception is only logged.
                if (e is HttpRequestException || e is SocketException || e is TaskCanceledException)
                {
                    GlobalAppState.NetworkData.ServerConnectionLost = true;
                }
                Debug.LogException(e);
            }
            finally
            {
                await Task.Yield();
                
                HotSyncInProgress = false;
            }

            if (Application.isEditor)
            {
                WriteDebugDataToUnityEditor();
            }
        }
        
        //  Sync methods are modifying the Update queue, so we don't want to have multiple syncs running at the same time
        async Task ColdSync()
        {
            _skipWaitingOnTimerForThisInterval = false;
            _timeSinceLastColdSync = 0;

            try
            {
                await Task.Yield();

                ColdSyncInProgress = true;

                // Prefers the selected content's space metadata and falls back to the selected
                // space metadata. With neither, this run does nothing beyond resetting its timer.
                var spaceMeta = GlobalAppState.GlobalSelector.SelectedContent?.Space.MetaData?.AvailableProjectItem ??
                                GlobalAppState.GlobalSelector.SelectedSpaceMeta?.AvailableProjectItem;

                if (spaceMeta != null)
                {
                    var spaceMetaDataTask = UserAPI.GETProjectMetaData(spaceMeta, true);
                    var availableProjectsTask = UserAPI.SyncAvailableProjects();

                    // Metadata and available projects are fetched concurrently, and a failure in
                    // either surfaces here and goes to the catch.
                    await Task.WhenAll(spaceMetaDataTask, availableProjectsTask);

                    var spaceMetaData = spaceMetaDataTask.Result;
                    if (spaceMetaData != null)
                    {
                        // The flag is cleared before the load, so waiters on ColdSyncInProgress
                        // resume, and Update may start the next cold sync, while this load is
                        // still running.
                        ColdSyncInProgress = false;
                        
                        await Workspace.CheckIfDataHasBeenAddedAndLoad(GlobalAppState.GlobalSelector.LastSelectedSpace, spaceMetaData);
                    }
                }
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
                await Task.Yield();
                ColdSyncInProgress = false;
            }

            if (Application.isEditor)
            {
                WriteDebugDataToUnityEditor();
            }
        }

        void WriteDebugDataToUnityEditor()
        {
            // Only a non-null manager is stored, so the inspector field keeps its last value when
            // no space is selected.
            var lastSelectedSpaceUpdatesManager = GlobalAppState.GlobalSelector.LastSelectedSpace?.SpaceUpdatesManager;
            if (lastSelectedSpaceUpdatesManager != null)
            {
                lastSelectedSpaceSpaceUpdatesManager = lastSelectedSpaceUpdatesManager;
            }
        }

        /// <summary>
        /// Waits out any cold sync already running, then for a new one to start, then for that one
        /// to finish. If no further cold sync ever starts, it keeps yielding.
        /// </summary>
        internal static async Task WaitForNextColdSyncToComplete()
        {
            while (ColdSyncInProgress)
            {
                await Task.Yield();
            }
            while (!ColdSyncInProgress)
            {
                await Task.Yield();
            }
            while (ColdSyncInProgress)
            {
                await Task.Yield();
            }
        }

        internal static async Task WaitForNextHotSyncToComplete()
        {
            while (HotSyncInProgress)
            {
                await Task.Yield();
            }
            while (!HotSyncInProgress)
            {
                await Task.Yield();
            }
            while (HotSyncInProgress)
            {
                await Task.Yield();
            }
        }
    }
}
