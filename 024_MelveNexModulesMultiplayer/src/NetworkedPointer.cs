/*
 * Mirrors a two-point pointer line across the network. The owner reads the pointer's start and end
 * from MRTK each frame, converts them into the connected-space frame and sends them by RPC to the
 * server, which writes the network variables. Other instances read those variables, convert them
 * back to world space and draw them with their LineRenderer.
 */
using UnityEngine;
using Unity.Netcode;
using Plugins.elleLin.API;

namespace MelveNex.Modules.Multiplayer
{
    internal class NetworkedPointer : NetworkBehaviour
    {
        /// <summary>
        /// Points are held in connected-space local coordinates and written only by the server RPCs
        /// below.
        /// </summary>
        NetworkVariable<Vector3> _localStartPoint = new NetworkVariable<Vector3>();
        NetworkVariable<Vector3> _localEndPoint = new NetworkVariable<Vector3>();
        NetworkVariable<bool> _pointerAvailable = new NetworkVariable<bool>();

        private LineRenderer _lineRenderer;

        private void Start()
        {
            _lineRenderer = gameObject.GetComponent<LineRenderer>();
            // The owner hides its own line, so only remote peers render it.
            if(IsOwner)
            {
                _lineRenderer.enabled = false;
            }
        }

        private void Update()
        {
            if (IsOwner)
            {
                UpdateEnabledAndPosition();
            }
            else
            {
                UpdateLocalPointer();
            }
        }

        private void UpdateLocalPointer()
        {
            _lineRenderer.enabled = _pointerAvailable.Value;
            if(_pointerAvailable.Value)
            {
                _lineRenderer.enabled = true;
                // Local points map back to world space through this peer's own connected-space
                // transform, so the line lines up with that peer's view of the shared space.
                _lineRenderer.SetPosition(0, MultiplayerState.ConnectedSpaceTransform.transform.TransformPoint(_localStartPoint.Value));
                _lineRenderer.SetPosition(1, MultiplayerState.ConnectedSpaceTransform.transform.TransformPoint(_localEndPoint.Value));
            }
        }

        private void UpdateEnabledAndPosition()
        {
            bool mrtkReady = MultiplayerComponents.CheckMRTKIsReadyToSendPosition();
            Vector3 localPosition1;
            Vector3 localPosition2;
            Transform connectedSpace = MultiplayerState.ConnectedSpaceTransform.transform;
            bool pointerAvailable = _pointerAvailable.Value;

            // When MRTK is not ready, availability is cleared once and no positions are sent.
            if (!mrtkReady)
            {
                if (pointerAvailable)
                {
                    SetPointerAvailableServerRpc(false);
                }
                return;
            }

            // The flag RPC goes out only when the value changes, not every frame.
            if (!pointerAvailable)
            {
                SetPointerAvailableServerRpc(true);
            }

            (localPosition1, localPosition2) = MultiplayerComponents.GetPointerPositionsFromMRTK();
            // World points become connected-space local so that peers can map them back with
            // TransformPoint.
            SetStartPointServerRpc(connectedSpace.InverseTransformPoint(localPosition1));
            SetEndpointPointServerRpc(connectedSpace.InverseTransformPoint(localPosition2));
        }

        [ServerRpc]
        void SetPointerAvailableServerRpc(bool available)
        {
            _pointerAvailable.Value = available;
        }

        [ServerRpc]
        void SetStartPointServerRpc(Vector3 pos)
        {
            _localStartPoint.Value = pos;
        }

        [ServerRpc]
        void SetEndpointPointServerRpc(Vector3 pos)
        {
            _localEndPoint.Value = pos;
        }
    }
}
