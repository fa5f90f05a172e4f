/*
 * Keeps a networked hand object following one of the local player's tracked controllers. Once the
 * owner sees it spawned, it parents it under the player object: the host does this directly, and a
 * client does it through a server RPC. After that, every owner frame copies the controller pose,
 * taken relative to the player, into the local transform. The owner's own mesh is hidden.
 */
using MelveNex.API.App.Routines;
using Plugins.elleLin.API;
using Unity.Netcode;
using UnityEngine;

namespace MelveNex.API.Components.MultiplayerComponents
{
    public class TransformFromHand : NetworkBehaviour
    {

        public enum Hand
        {
            Left,
            Right
        }

        public Hand hand;

        /// <summary>
        /// Set after the first parenting attempt so Update only asks for parenting once; nothing
        /// clears it.
        /// </summary>
        private bool _parentSet;

        private bool IsOwner =>
            GetComponent<NetworkObject>().IsOwner;

        private void Start()
        {
            if (IsOwner)
                GetComponentInChildren<MeshRenderer>().enabled = false;
        }

        /// <summary>
        /// Without RequireOwnership = false, Netcode accepts this call only from the owner. The
        /// server finds the caller's player object from the passed client id, reparents this object
        /// under it, and resets the scale to 1.
        /// </summary>
        [ServerRpc]
        private void SetParentsHandsServerRPC(ulong clientId)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsServer || IsHost)
            {
                gameObject.GetComponent<NetworkObject>().TrySetParent(NetworkManager.Singleton
                    .ConnectedClients[clientId].PlayerObject.transform);
                gameObject.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        private void Update()
        {
            if (!_parentSet && IsOwner && IsSpawned)
            {
                if (IsServer || IsHost)
                {
                    // If this is the server/host, we can just set the parent here
                    gameObject.GetComponent<NetworkObject>().TrySetParent(MultiplayerAPI.LocalPlayerGameObject
                        .transform);
                    gameObject.transform.localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    // If this is not the server/host, call ServerRpc so that all clients can update it
                    // (this is way much simple than to wait for the host to detect my owning)
                    SetParentsHandsServerRPC(NetworkManager.Singleton.LocalClientId);
                }

                _parentSet = true;
                Debug.Log("parent set!");
                return;
            }

            // Only the owner writes the pose; other copies never reach the switch below.
            if (!IsOwner) return;
            switch (hand)
            {
                case Hand.Right:
                    CalculateAndSetRelativeTransform(TrackingAPI.RightControllerTransform);
                    break;
                case Hand.Left:
                    CalculateAndSetRelativeTransform(TrackingAPI.LeftControllerTransform);
                    break;
            }
        }

        private void CalculateAndSetRelativeTransform(Transform controllerTransform)
        {
            var player = MultiplayerAPI.LocalPlayerGameObject.transform;
            // Because the object is parented under the player, a pose in the player's local space
            // becomes this object's local pose. For example, a player at the origin yawed 90° with
            // the controller at world (1,0,0) gives localPosition (0,0,1).
            var localRelativePosition = player.InverseTransformPoint(controllerTransform.position);
            var localRelativeRotation =
                Quaternion.Inverse(player.rotation) * controllerTransform.rotation;

            gameObject.transform.localPosition = localRelativePosition;
            gameObject.transform.localRotation = localRelativeRotation;
            gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
