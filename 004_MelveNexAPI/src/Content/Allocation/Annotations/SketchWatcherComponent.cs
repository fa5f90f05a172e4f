/*
 * Mirrors live sketch strokes between peers through Netcode RPCs, keyed by polyline id in a static
 * dictionary. Each Trigger method is an entry point. The host broadcasts a ClientRpc at once,
 * while a client sends a ServerRpc that makes the host re-run the same Trigger and apply the
 * change itself. The usual order is a new polyline, then point pushes for it, then a server sync
 * that drops it. Nothing is sent unless SyncProject is set and the peer is a host or client.
 */
using System.Collections.Generic;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.User;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace MelveNex.API.Content.Allocation.Annotations
{
    public class SketchWatcherComponent : NetworkBehaviour
    {
        /// <summary>
        /// Static, so every instance shares one map from polyline id to the polyline being drawn.
        /// </summary>
        public static readonly Dictionary<string, SketchPolyline> SharedPolylineDictionary = new();
        /// <summary>
        /// Ids this client has just sent to the host, so the host's echo of the client's own point
        /// is dropped instead of applied.
        /// </summary>
        private readonly List<string> _pushingPolyline = new();

        /// <summary>
        /// Per-instance switch; when false, every Trigger method returns without sending anything.
        /// </summary>
        public bool SyncProject;

        public void TriggerNewPolylineOnEveryone(string annotationId, string sketchId, string polylineId)
        {
            var isMultiplaying = NetworkManager.Singleton.IsHost | NetworkManager.Singleton.IsClient;
            if (!SyncProject || !isMultiplaying) return;


            if (NetworkManager.Singleton.IsHost)
                NewPolylineOnClientsClientRpc(annotationId, sketchId, polylineId);
            else
                NewPolylineOnHostServerRpc(annotationId, sketchId, polylineId);
        }

        [ServerRpc(RequireOwnership = false)]
        private void NewPolylineOnHostServerRpc(string annotationId, string sketchId, string polylineId)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsServer || IsHost)
            {
                // On the host, the Trigger below broadcasts a ClientRpc that also runs locally, so
                // NewPolyline may run twice here; the ContainsKey check keeps the second call from
                // adding again.
                TriggerNewPolylineOnEveryone(annotationId, sketchId, polylineId);
                NewPolyline(annotationId, sketchId, polylineId);
            }
        }

        [ClientRpc]
        private void NewPolylineOnClientsClientRpc(string annotationId, string sketchId, string polylineId)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsClient || IsHost) NewPolyline(annotationId, sketchId, polylineId);
        }

        private void NewPolyline(string annotationId, string sketchId, string polylineId)
        {
            if (annotationId == null || sketchId == null || polylineId == null) return;
            // Existing ids are kept, so repeated creation does nothing instead of making
            // Dictionary.Add throw.
            if (SharedPolylineDictionary.ContainsKey(polylineId)) return;

            // The content must exist in the connected space and be an annotation. It must also
            // hold a sketch block under "Sketch/" plus the sketch id (sketch "a1" → "Sketch/a1");
            // otherwise nothing is created.
            if (!MultiplayerAPI.ConnectedSpace.Contents.Dictionary.TryGetValue(annotationId, out var content) ||
                content is not MelveNexAnnotation annotation) return;

            if (!annotation.DictionaryBlocks.TryGetValue($"Sketch/{sketchId}", out var block) ||
                block is not AnnotationSketchBlock sketchBlock) return;

            var polyline = Sketching.CreatePolyline(sketchBlock);

            SharedPolylineDictionary.Add(polylineId, polyline);
        }


        public void TriggerPushInputOnEveryone(string polylineId, float x, float y, float z)
        {
            var isMultiplaying = NetworkManager.Singleton.IsHost | NetworkManager.Singleton.IsClient;
            if (!SyncProject || !isMultiplaying) return;

            if (NetworkManager.Singleton.IsHost)
            {
                PushInputOnClientsClientRpc(polylineId, x, y, z);
            }
            else
            {
                // Recorded before sending so the echoed ClientRpc for this point is recognised and
                // skipped.
                _pushingPolyline.Add(polylineId);
                PushInputOnHostServerRpc(polylineId, x, y, z);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void PushInputOnHostServerRpc(string polylineId, float x, float y, float z)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsServer || IsHost)
            {
                TriggerPushInputOnEveryone(polylineId, x, y, z);
                // A host already receives the point through the ClientRpc it just broadcast, so
                // only a server that is not a host applies it here.
                if (!IsHost) PushInput(polylineId, new Vector3(x, y, z));
            }
        }

        [ClientRpc]
        private void PushInputOnClientsClientRpc(string polylineId, float x, float y, float z)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsClient || IsHost)
            {
                // Remove returns true only for an id this peer sent, and each entry cancels one
                // echo. A client that sends three points for stroke p skips the next three
                // broadcasts for p.
                if (_pushingPolyline.Remove(polylineId)) return;

                PushInput(polylineId, new Vector3(x, y, z));
            }
        }

        private void PushInput(string polylineId, Vector3 newPoint)
        {
            // Points for ids never created, or already dropped by SyncWithServer, are ignored.
            if (polylineId == null || !SharedPolylineDictionary.ContainsKey(polylineId)) return;

            SharedPolylineDictionary[polylineId].ControlPoints.Add(newPoint);
        }

        public void TriggerSyncWithServerOnEveryone(string polylineId)
        {
            var isMultiplaying = NetworkManager.Singleton.IsHost | NetworkManager.Singleton.IsClient;
            if (!SyncProject || !isMultiplaying) return;

            if (NetworkManager.Singleton.IsHost)
                SyncWithServerOnClientsClientRpc(polylineId);
            else
                SyncWithServerOnHostServerRpc(polylineId);
        }

        [ServerRpc(RequireOwnership = false)]
        private void SyncWithServerOnHostServerRpc(string polylineId)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsServer || IsHost)
            {
                // On the host, the broadcast also reaches itself, so removal may run twice;
                // Dictionary.Remove on a missing key just returns false.
                TriggerSyncWithServerOnEveryone(polylineId);
                SyncWithServer(polylineId);
            }
        }

        [ClientRpc]
        private void SyncWithServerOnClientsClientRpc(string polylineId)
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsClient || IsHost) SyncWithServer(polylineId);
        }

        private void SyncWithServer(string polylineId)
        {
            if (polylineId == null) return;
            // Ends live mirroring of the polyline by dropping it, so later pushes for this id are
            // ignored.
            SharedPolylineDictionary.Remove(polylineId);
        }


        public void TriggerClearSketchOnEveryone()
        {
            var isMultiplaying = NetworkManager.Singleton.IsHost | NetworkManager.Singleton.IsClient;
            if (!SyncProject || !isMultiplaying) return;

            if (NetworkManager.Singleton.IsHost)
                ClearSketchOnClientsClientRpc();
            else
                ClearSketchOnHostServerRpc();
        }

        [ServerRpc(RequireOwnership = false)]
        private void ClearSketchOnHostServerRpc()
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsServer || IsHost)
            {
                TriggerClearSketchOnEveryone();
                ClearSketch();
            }
        }

        [ClientRpc]
        private void ClearSketchOnClientsClientRpc()
        {
            if (NetworkManager == null || !NetworkManager.IsListening) return;

            if (IsClient || IsHost) ClearSketch();
        }

        private void ClearSketch()
        {
        }
    }
}
