using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.ContentState
{
    public static class StatePusher
    {
        /// <summary>
        /// Returns true only when nothing is loading, a user is set and the space id is not the
        /// "Dummy" placeholder; a permission problem is logged but does not block the push.
        /// </summary>
        public static bool CheckIfAppIsReadyToPushState(BaseState specificState)
        {
            LogErrorIfModsAreWrong(specificState);

            if (OtherVolatileState.IsLoading)
            {
                return false;
            }

            //We don't allow to push if the preback is null
            if (specificState.User == null)
            {
                Debug.Log("App closed before login.");
                return false;
            }

            //We don't allow to push if there is no space information yet
            if (specificState.SpaceId.Equals("Dummy"))
            {
                return false;
            }

            //Log data to be pushed
            if (Debug.isDebugBuild) Debug.Log(JsonConvert.SerializeObject(specificState));
            
            return true;
        }

        /// <summary>
        /// Records an issue when the applied mods do not allow pushing to this kind of space,
        /// personal or shared.
        /// </summary>
        private static void LogErrorIfModsAreWrong(BaseState state)
        {
            if (state.MelveNexSpace.IsUserSpace)
            {
                if (AppConfig.AppliedMods.HasFlag(WelveNixMods.CanPushMyPersonalSpaceState)) return;
            }
            else
            {
                if (AppConfig.AppliedMods.HasFlag(WelveNixMods.CanPushSharedState)) return;
            }

            SpaceIssues.Add(new AppIssue("State was modified without permission. Skipping syncing.", IssueSeverity.Error));
            Debug.LogError("PushToServer is disabled by the permissions. Something is calling this method when it shouldn't be.");
        }

        /// <summary>
        /// Pushes the state, and for a space state also its parent space's state, finishing when
        /// both pushes are done.
        /// </summary>
        public static Task PushStateToServer(BaseState specificState)
        {
            var taskList = new List<Task>();

            //Push the state of the current content
            taskList.Add(WelveNixClientInterface.Push(specificState));

            //If the currentContent is a space, then the space should also push to it's parent
            if (specificState is SpaceState && specificState.MelveNexSpace.ParentSpace != null)
            {
                var pushingTask = WelveNixClientInterface.Push(specificState.MelveNexSpace.ParentSpace.BaseState);
                taskList.Add(pushingTask);
            }

            return Task.WhenAll(taskList);
        }
    }
}
