using System;
using MelveNex.Core.Data.MelveNexContent;
using UnityEngine;

namespace MelveNex.Modules.Probes.GameObjects
{
    /// <summary>
    /// Sits on a probe and, while snapping is on, moves it onto the nearest vertex of its probed
    /// content when a drag ends; the new position is handed to PostDraggingAction (content, world
    /// position, sync with server).
    /// </summary>
    [DisallowMultipleComponent]
    public class SnapperComponent : MonoBehaviour
    {
        public static Action<MelveNexContentBase, Vector3, bool> PostDraggingAction;

        public MelveNexProbe Probe;

        public bool IsSnapping = true;

        /// <summary>
        /// Returns false, leaving the probe where it is, when snapping is off or the probed
        /// content has no mesh.
        /// </summary>
        public bool SnapToProbedContent()
        {
            if (!IsSnapping || Probe?.ProbedContent?.GameObject == null) return false;

            var meshFilter = Probe.ProbedContent.GameObject.GetComponentInChildren<MeshFilter>();
            Mesh mesh = meshFilter != null ? meshFilter.sharedMesh : null;
            if (mesh == null || mesh.vertexCount == 0) return false;

            // The nearest vertex is searched in the mesh's own space, where distances are
            // compared without transforming every vertex.
            Vector3 localPosition = meshFilter.transform.InverseTransformPoint(transform.position);
            Vector3[] vertices = mesh.vertices;
            int nearest = 0;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                float distance = (vertices[i] - localPosition).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = i;
                }
            }

            Probe.SnappedIdx = nearest;
            Vector3 snappedPosition = meshFilter.transform.TransformPoint(vertices[nearest]);
            if (PostDraggingAction != null)
            {
                PostDraggingAction(Probe, snappedPosition, true);
            }
            else
            {
                transform.position = snappedPosition;
            }

            return true;
        }
    }
}
