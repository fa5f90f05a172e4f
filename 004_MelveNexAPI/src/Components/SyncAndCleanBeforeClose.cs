/*
 * On quit, disconnects from multiplayer, then saves and pushes the user space state, then cancels
 * automatic token refresh, in that order; pausing does nothing.
 */
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Server.State;
using UnityEngine;

namespace MelveNex.API.Components
{
    public class SyncAndCleanBeforeClose : MonoBehaviour
    {
        private void OnApplicationQuit()
        {
            MultiplayerAPI.Disconnect();
            
            PushStateAPI.SaveAndPushUserSpaceState();

            AuthorizationAPI.CancelAutomaticTokenRefresh();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
        }
    }
}
