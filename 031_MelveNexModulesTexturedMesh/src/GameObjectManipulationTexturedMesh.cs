using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using UnityEngine;

namespace MelveNex.Modules.TexturedMesh
{
    /// <summary>
    /// Applies a static mesh's state to its spawned parts: colour, inverted collider and
    /// translucency.
    /// </summary>
    public static class GameObjectManipulationTexturedMesh
    {
        /// <summary>
        /// Name of the 1x1 texture that carries the colour of a mesh without its own texture.
        /// </summary>
        private const string LocalColorTextureName = "LocalColorTexture";

        private const float TranslucentAlpha = 0.5f;

        /// <summary>
        /// The reversed copies of the collider meshes, by the mesh they reverse.
        /// </summary>
        private static readonly Dictionary<Mesh, Mesh> ReversedMeshes = new Dictionary<Mesh, Mesh>();

        /// <summary>
        /// A textured mesh is tinted with the state colour; an untextured one gets a 1x1 local
        /// texture of that colour (and a white tint). The alpha is left to the translucency
        /// setting.
        /// </summary>
        public static void SetColorToMeshLocalTexture(MelveNexStaticMeshData staticMeshData)
        {
            Material material = staticMeshData.Material;
            if (material == null) return;

            Texture mainTexture = material.mainTexture;
            bool ownTexture = mainTexture != null && mainTexture.name != LocalColorTextureName;
            Color tint = ownTexture ? staticMeshData.MainColor : Color.white;
            tint.a = material.color.a;
            material.color = tint;
            if (ownTexture) return;

            var localTexture = mainTexture as Texture2D ?? new Texture2D(1, 1) { name = LocalColorTextureName };
            localTexture.SetPixel(0, 0, staticMeshData.MainColor);
            localTexture.Apply();
            material.mainTexture = localTexture;
        }

        /// <summary>
        /// While the state says the mesh is reversed its collider uses a copy with every
        /// triangle's winding flipped, so rays hit it from the other side; otherwise the mesh
        /// itself.
        /// </summary>
        public static void InvertMeshColliderMesh(MelveNexStaticMeshData staticMeshData)
        {
            MeshCollider meshCollider = staticMeshData.MeshCollider;
            Mesh mesh = staticMeshData.UnityMesh;
            if (meshCollider == null || mesh == null) return;

            if (!staticMeshData.MeshState.MeshReversed)
            {
                meshCollider.sharedMesh = mesh;
                return;
            }

            if (!ReversedMeshes.TryGetValue(mesh, out Mesh reversed) || reversed.vertexCount != mesh.vertexCount)
            {
                int[] triangles = mesh.triangles;
                for (int i = 0; i + 2 < triangles.Length; i += 3)
                {
                    (triangles[i + 1], triangles[i + 2]) = (triangles[i + 2], triangles[i + 1]);
                }

                reversed = new Mesh
                {
                    name = mesh.name + " (reversed)",
                    vertices = mesh.vertices,
                    triangles = triangles
                };
                reversed.RecalculateNormals();
                reversed.RecalculateBounds();
                ReversedMeshes[mesh] = reversed;
            }

            meshCollider.sharedMesh = reversed;
        }

        /// <summary>
        /// Translucent: half alpha in the transparent queue (3000); opaque: full alpha in the
        /// geometry queue (2000).
        /// </summary>
        internal static void SetTranslucent(MelveNexStaticMeshData staticMeshData, bool translucent)
        {
            Material material = staticMeshData.Material;
            if (material == null) return;

            Color color = material.color;
            color.a = translucent ? TranslucentAlpha : 1f;
            material.color = color;
            material.renderQueue = translucent ? 3000 : 2000;
            // URP's surface type: 0 opaque, 1 transparent.
            material.SetFloat("_Surface", translucent ? 1f : 0f);
        }
    }
}
