using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Multiplayer;

namespace MelveNex.AppState
{
    /// <summary>
    /// Push queues are plain lists, so queue checks are linear and compare by reference unless the
    /// types override Equals.
    /// </summary>
    public static class ServerSyncingAppState
    {
        public static readonly List<BaseState> StatesToPush = new List<BaseState>();
        public static readonly List<BaseBlock> BlocksToPush = new List<BaseBlock>();

        public static bool TutorialWithSharedSpaceIsActive = false;
        
        // Checks if block is in queue to be synced with Server

        public static bool BlockInQueue(BaseBlock block)
        {
            return BlocksToPush.Contains(block);
        }

        // Checks if state is in queue to be synced with Server

        public static bool StateInQueue(BaseState state)
        {
            return StatesToPush.Contains(state);
        }

        // Checks if block is syncing with Server

        public static bool BlockSyncingToServer(BaseBlock block)
        {
            return block.SyncingToServer;
        }

        // Checks if state is syncing with Server

        public static bool StateSyncingToServer(BaseState state)
        {
            return state.SyncingToServer;
        }

        // Permissions

        public static bool HasPermissionToPushState => AppConfig.AppliedMods.HasFlag(WelveNixMods.PushingStates);

        /// <summary>
        /// Gated by its own mod flag, separate from the one used for general state pushes.
        /// </summary>
        public static bool HasPermissionsToPushContentState => AppConfig.AppliedMods.HasFlag(WelveNixMods.PushingContentState);

        /// <summary>
        /// Block pushing shares the same mod flag as state pushing.
        /// </summary>
        public static bool HasPermissionToPushBlock => AppConfig.AppliedMods.HasFlag(WelveNixMods.PushingStates);
    }
    
}
