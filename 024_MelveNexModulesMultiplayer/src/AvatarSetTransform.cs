using Unity.Netcode;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer
{
    /// <summary>
    /// Keeps the owner's avatar transform relative to the shared space, following the camera.
    /// </summary>
    internal class AvatarSetTransform : NetworkBehaviour
    {
        private Transform _cameraTransform;
        private ClientNetworkTransform _networkTransform;
        private void Start()
        {
            // First make it child of the shared space so its local transform is relative to it
            transform.SetParent(MultiplayerState.ConnectedSpaceTransform, true);

            // Cache the camera transform to follow
            if (Camera.main != null)
            {
                _cameraTransform = Camera.main.transform;
            }

            // Park the avatar far out of view until the first owner Update places it at the
            // camera; non-owners keep this until the network transform moves it.
            transform.localPosition = new Vector3(999999, 999999, 999999);
            _networkTransform = GetComponent<ClientNetworkTransform>();
        }

        private float timeAccumulator;

        private void Update()
        {
            if (!IsOwner) return;

            timeAccumulator += Time.deltaTime;
            UpdateTransformFromCamera();
            // Once about a second has passed, teleport to the current local pose so remote copies
            // snap to it instead of drifting; the accumulator resets to zero rather than carrying
            // the overshoot.
            if (timeAccumulator >= 1f)
            {
                _networkTransform.Teleport(transform.localPosition, transform.localRotation, transform.localScale);
                timeAccumulator = 0;
            }
        }

        private void UpdateTransformFromCamera()
        {
            Vector3 worldPosition = _cameraTransform.position;
            Vector3 localPosition = MultiplayerState.ConnectedSpaceTransform.InverseTransformPoint(worldPosition);

            Quaternion worldRotation = _cameraTransform.rotation;
            Quaternion localRotation = Quaternion.Inverse(MultiplayerState.ConnectedSpaceTransform.rotation) * worldRotation;

            // Calculate the scale compensation
            float scaleX = 1f / MultiplayerState.ConnectedSpaceTransform.lossyScale.x;
            float scaleY = 1f / MultiplayerState.ConnectedSpaceTransform.lossyScale.y;
            float scaleZ = 1f / MultiplayerState.ConnectedSpaceTransform.lossyScale.z;

            // Apply position, rotation, and scale
            Transform componentTransform = this.transform;
            componentTransform.localPosition = localPosition;
            componentTransform.localRotation = localRotation;
            componentTransform.localScale = new Vector3(scaleX, scaleY, scaleZ);
        }
    }
}
