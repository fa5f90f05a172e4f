/*
 * Unity component on a space's bounding box that holds its corner markers and collider, flips the
 * collider's faces on request, and unblocks selection once the camera enters the box.
 */
using System.Linq;
using BrainFailProductions.PivotModderRuntime;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Space
{
    public class SpaceBox : MonoBehaviour
    {
        public GameObject minPoint;
        public GameObject maxPoint;
        public MeshCollider meshCollider;
        public MeshRenderer meshRenderer;
        public MelveNexSpace Space;

        /// <summary>
        /// Reversing the triangle index array reverses each triangle's winding, so the collider's
        /// faces turn the other way, and two calls restore the original order. The collider is
        /// cleared before the new mesh is assigned so that it takes the new mesh.
        /// </summary>
        public void ReverseColliderMesh()
        {
            var mesh = meshCollider.sharedMesh;
            var reversedCubeMesh = new Mesh
            {
                name = "Reversed Cube",
                vertices = mesh.vertices,
                triangles = mesh.triangles.Reverse().ToArray(),
                normals = mesh.normals,
                uv = mesh.uv
            };
            reversedCubeMesh.RecalculateNormals();
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = reversedCubeMesh;
        }

        /// <summary>
        /// Checks the camera position against the space's corner markers every frame, and it only
        /// ever clears the block, never restores it.
        /// </summary>
        private void Update()
        {
            if (GameObjectsUtilities.PointIsBetween(MelveNexScene.MainCamera.transform.position, Space.BoundsMin,
                    Space.BoundsMax))
                Space.SelectionBlockedByBox = false;
        }
    }
}
