// Stand-in for BrainFail Productions' Pivot Modder (BrainFailProductions.PivotModderRuntime): moves
// an object's pivot to a world position while everything under it stays where it is in the world
// (children and the object's own mesh are shifted back by the same local offset).
using UnityEngine;

namespace BrainFailProductions.PivotModderRuntime
{
    public static class PivotModderRuntime
    {
        /// <param name="recordUndo">Kept for the callers' signature; the runtime has no undo.</param>
        public static void MovePivot(GameObject target, Vector3 newPivotWorldPosition, bool recordUndo = true)
        {
            if (target == null)
                return;

            Transform transform = target.transform;
            Vector3 localOffset = transform.InverseTransformPoint(newPivotWorldPosition);
            if (localOffset == Vector3.zero)
                return;

            transform.position = newPivotWorldPosition;

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                child.localPosition -= localOffset;
            }

            MeshFilter meshFilter = target.GetComponent<MeshFilter>();
            Mesh mesh = meshFilter != null ? meshFilter.sharedMesh : null;
            if (mesh != null)
            {
                Vector3[] vertices = mesh.vertices;
                for (int i = 0; i < vertices.Length; i++)
                    vertices[i] -= localOffset;
                mesh.vertices = vertices;
                mesh.RecalculateBounds();
            }
        }
    }
}
