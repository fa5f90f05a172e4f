/*
 * Queues locally modified blocks and states for pushing, and drains those queues during the hot
 * sync. AddToQueue decides for each item whether to queue it, drop its buffered update, or report
 * a permission issue, using the permission, syncing and queue checks in ServerSyncingAppState.
 * ProcessQueues writes each queued item's buffered update into its space's update page and pushes
 * it. It then removes the items from the queues whether or not the pushes succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.AppState;
using MelveNex.Modules.WelveNixClient.ContentState;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.API.Content.Server.State
{
    public static class StateANDBlocksPusherManager
    {
        public static void AddToQueue(BaseBlock block)
        {
            var hasPermissionToPush = ServerSyncingAppState.HasPermissionToPushBlock;
            var blockIsSyncedToServer = ServerSyncingAppState.BlockSyncingToServer(block);
            var blockInQueue = ServerSyncingAppState.BlockInQueue(block);

            // A change signalled with no update buffered (a view or clip block's rebuild, on a load or a pull) has
            // nothing to push: nothing to queue, whose page entry would be null, or to report.
            if (!block.HasPendingUpdate) return;
            
            // Without push permission, the buffered update is consumed and discarded so it cannot
            // be pushed later, and the issue is reported.
            if (!hasPermissionToPush && !blockIsSyncedToServer)
            {
                block.ConsumeUpdateBuffer();
                ReportBlockModifiedWithoutPermission();
            }
            else if (blockIsSyncedToServer && !blockInQueue)
            {
                // A block for which BlockSyncingToServer is true has its buffer consumed here
                // without being queued.
                block.ConsumeUpdateBuffer();
            }
            // block is already in queue
            else if(blockInQueue)
            {
                // An already queued block keeps its buffer pending until ProcessBlocks consumes
                // it.
                return;
            }
            else if (ServerSyncingAppState.TutorialWithSharedSpaceIsActive)
            {
                // During a shared-space tutorial the block is neither queued nor consumed, so its
                // update stays buffered.
                return;
            }
            else
            {
                ServerSyncingAppState.BlocksToPush.Add(block);
            }
        }

        static void ReportBlockModifiedWithoutPermission()
        {
            Debug.LogException(new Exception("Block was modified locally without permission."));
            GlobalAppState.SpaceIssues.Add(new AppIssue("Block was modified without sufficient permission. Skipping syncing.", IssueSeverity.Error));
        }

        public static void AddToQueue(BaseState state)
        {
            var hasPermissionToPush = ServerSyncingAppState.HasPermissionToPushState;
            var stateIsSyncedToServer = ServerSyncingAppState.StateSyncingToServer(state);
            var stateInQueue = ServerSyncingAppState.StateInQueue(state);

            // A state set with no change to push (on load, a pulled update, or a commit's clone): nothing to queue or report.
            if (!state.HasPendingUpdate) return;

            if (!hasPermissionToPush && !stateIsSyncedToServer)
            {
                state.ConsumeUpdateBuffer();
                ReportStateModifiedWithoutPermission();
            }
            else if (stateIsSyncedToServer && !stateInQueue)
            {
                state.ConsumeUpdateBuffer();
            }
            // state is already in queue
            else if (stateInQueue)
            {
                return;
            }
            else
            {
                // Queueing also needs the permission that matches the buffered content type:
                // content-state permission for State and Version, block permission for Block.
                switch (state.GetUpdatesContentTypeFromBuffer())
                {
                    case UpdatesContentType.State:
                    case UpdatesContentType.Version:
                        if (!ServerSyncingAppState.HasPermissionsToPushContentState)
                        {
                            break;
                        }
                        if (ServerSyncingAppState.TutorialWithSharedSpaceIsActive)
                        {
                            return;
                        }

                        ServerSyncingAppState.StatesToPush.Add(state);
                        return;

                    case UpdatesContentType.Block:
                        if (!ServerSyncingAppState.HasPermissionToPushBlock)
                        {
                            break;
                        }
                        if (ServerSyncingAppState.TutorialWithSharedSpaceIsActive)
                        {
                            return;
                        }

                        ServerSyncingAppState.StatesToPush.Add(state);
                        return;

                    default:
                        // An unlisted content type falls through to the report below without
                        // consuming the buffer, as a missing type permission does.
                        break;
                }

                ReportStateModifiedWithoutPermission();
            }
        }
        
        static void ReportStateModifiedWithoutPermission()
        {
            Debug.LogError("State was modified locally without permission.");
            GlobalAppState.SpaceIssues.Add(new AppIssue("State was modified without sufficient permission. Skipping syncing.", IssueSeverity.Error));
        }

        public static Task ProcessQueues()
        {
            // Both drains start together, but ProcessStates finishes synchronously, so in practice
            // this waits on ProcessBlocks.
            return Task.WhenAll(
                ProcessBlocks(),
                ProcessStates()
            );
        }

        static async Task ProcessBlocks()
        {
            // loop through a copy of the list to avoid "Collection was modified" error
            var copyOfBlocksToPush = new List<BaseBlock>(ServerSyncingAppState.BlocksToPush);
            try
            {
                // Cast throws InvalidCastException for any queued block that is not an
                // AnnotationBaseBlock, which ends the loop in the catch. The finally still removes
                // every copied block.
                foreach (var block in copyOfBlocksToPush.Cast<AnnotationBaseBlock>())
                {
                    // A block without an annotation is skipped with its buffer unconsumed, yet
                    // still leaves the queue in the finally.
                    if (block.Annotation == null)
                    {
                        Debug.LogWarning($"AnnotationBaseBlock {block} has no annotation");
                        continue;
                    }
                    // Pushes run one at a time: each is awaited before the next block's update is
                    // written into its page.
                    Update.SetNewUpdateInPage(block.Space.SpaceUpdatesManager, block.ConsumeUpdateBuffer());
                    await BlocksServer.PushAnnotationToServerAndAllClients(block.Annotation);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // The copied blocks are always removed from the queue, even after a failure, so failed
                // items are dropped rather than retried.
                foreach (var copiedBlock in copyOfBlocksToPush)
                {
                    ServerSyncingAppState.BlocksToPush.Remove(copiedBlock);
                }
            }
        }

        static Task ProcessStates()
        {
            try
            {
                // loop through a copy of the list to avoid "Collection was modified" error
                var copyOfStatesToPush = new List<BaseState>(ServerSyncingAppState.StatesToPush);
                foreach (var state in copyOfStatesToPush)
                {
                    MelveNexSpace melveNexSpace = state.MelveNexSpace;

                    // User space states are not written into an update page here and their buffer
                    // is not consumed; they are only pushed.
                    if (!melveNexSpace.IsUserSpace)
                    {
                        Update.SetNewUpdateInPage(melveNexSpace.SpaceUpdatesManager, state.ConsumeUpdateBuffer());
                    }
                    // we don't wait for the push to finish
                    PushStateAPI.PushStateToServerAndAllClients(state);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                // Clearing the whole list also drops any state added after the copy was taken.
                ServerSyncingAppState.StatesToPush.Clear();
            }
            return Task.CompletedTask;
        }
    }
}
