/*
 * Asks every session participant to pull remote updates through UpdatesSyncer, using Netcode RPCs.
 * A host or server broadcasts a client RPC. A client sends a server RPC, whose handler on the
 * server calls TriggerSyncOnEveryone again to broadcast to clients and then pulls updates itself.
 * Every call logs an error first.
 */
using MelveNex.API.Content.Server;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelveNex.API.Components.MultiplayerComponents
{
    public class TriggerStateUpdateInSession : NetworkBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were serialized under the earlier field name.
        /// </summary>
        [FormerlySerializedAs("SharingProject")] public bool SyncProject;

        public void TriggerSyncOnEveryone()
        {
            Debug.LogError("Triggering Sync! This is obsolete and should never happen! If you see this message tell Sam!");

            if (NetworkManager.Singleton.IsHost | NetworkManager.Singleton.IsServer)
            {
                PullStateOnClientsClientRpc(); 
            }

            else
            {
                PullStateOnHostServerRpc(); 
            }
        }

        /// <summary>
        /// RequireOwnership = false lets any client invoke this, not just the object's owner.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void PullStateOnHostServerRpc()
        {
            // On the server this takes the host branch, so clients receive the client RPC before
            // the server pulls its own updates.
            TriggerSyncOnEveryone();
            Debug.Log("Server sends 'update state' to clients");
            UpdatesSyncer.LookForRemoteUpdatesAndPullChanges();
        }

        [ClientRpc]
        private void PullStateOnClientsClientRpc()
        {
            Debug.Log("Client received 'update state' from server");
            UpdatesSyncer.LookForRemoteUpdatesAndPullChanges();
        }
    }
}
