/*
 * Pushes a state to the server. For a state that is not the root version, it also records that
 * version in the root state's versioning list and pushes the root, with both pushes running
 * concurrently.
 */
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.Components.MultiplayerComponents;
using MelveNex.AppState;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient.ContentState;
using UnityEngine;


namespace MelveNex.API.Content.Server.State
{
    public static class PushStateAPI
    {
        /// <summary>
        /// Declared async void, so callers cannot await it and regain control at its first await;
        /// StateANDBlocksPusherManager pushes through it without waiting.
        /// </summary>
        public static async void PushStateToServerAndAllClients(BaseState stateData)
        {
	        if (!StatePusher.CheckIfAppIsReadyToPushState(stateData))
	        {
		        return;
	        }
	        
	        var statePushTask = StatePusher.PushStateToServer(stateData);
	        var alsoUpdateParentTask = UpdateRootStateIfNecessary(stateData);
	        await Task.WhenAll(alsoUpdateParentTask, statePushTask);
        }

        public static void SaveAndPushUserSpaceState()
        {
            // Copies the current Unity transforms into the user space state first, so the pushed
            // root state carries the present layout.
            MelveNexHierarchy.UserSpace.SpaceState.UnityTransformsToSerializableObject();
            if (ModsAPI.ModsAreApplied(WelveNixMods.StateAndVersionPersistenceInServer))
            {
                PushStateToServerAndAllClients(MelveNexHierarchy.UserSpace.RootState);
            }
        }
        
        [System.Obsolete("Now we depend on the Blazingly fast sync")]
        public static async void TriggerPullStateAndBlocksOnAllClients()
        {
	        if (MultiplayerAPI.ConnectionStatus != MultiplayerConnectionStatus.ConnectedToServer)
	        {
		        _localPlayer = null;
		        return;
	        }
	        
	        // if is the first time we trigger the update, we need to get the local player
	        if (_localPlayer == null)
	        {
		        // The component is cached and is cleared only when the connection is no longer
		        // ConnectedToServer.
		        _localPlayer = MultiplayerAPI.LocalPlayerGameObject.GetComponent<TriggerStateUpdateInSession>();
	        }
	        
	        await UpdatesSyncer.LookForLocalChangesAndPushUpdate();
	        await Task.Delay(100);
	        if (_localPlayer != null)
	        {
		        _localPlayer.TriggerSyncOnEveryone();
	        }
	        else 
	        {
		        throw new System.ComponentModel.WarningException("No StateUpdateTrigger found on local player");
	        }
        }

        private static TriggerStateUpdateInSession _localPlayer;

        /// <summary>
        /// Returns a completed task when the root needs no change. Example: a non-root state with
        /// VersionId 7 absent from the list, while the active backup is 3, adds an entry {VersionId
        /// 7, BackupVersionId 3} and pushes the root. If 7 is already listed and the active backup
        /// is 3, the backup becomes 7 and the root is pushed.
        /// </summary>
        static Task UpdateRootStateIfNecessary(BaseState stateData)
        {
			Task parentTask = Task.CompletedTask;
			
			bool stateIsRootVersion = stateData.IsRootVersion;
			var rootState = stateData.RootState;
			
			bool hasParent = rootState.VersioningDataList.FindIndex(item => item.VersionId == stateData.VersionId) != -1;
			if (!stateIsRootVersion)
			{
				if (!hasParent)
				{
					// Without active versioning data, the new entry gets -1 as its backup id.
					var backUpVersionId = rootState.ActiveVersioningData?.BackupVersionId ?? -1;
					var newParent = new VersioningData()
					{
						VersionId = stateData.VersionId,
						BackupVersionId = backUpVersionId
					};
					rootState.VersioningDataList.Add(newParent);
					
					parentTask = StatePusher.PushStateToServer(rootState);
				}
				else if (rootState.ActiveVersioningData != null && rootState.ActiveVersioningData.BackupVersionId != stateData.VersionId) // this looks for differences
				{
					rootState.ActiveVersioningData.BackupVersionId = stateData.VersionId;
					parentTask = StatePusher.PushStateToServer(rootState);
				}
			}
			return parentTask;
		}
	}
}
