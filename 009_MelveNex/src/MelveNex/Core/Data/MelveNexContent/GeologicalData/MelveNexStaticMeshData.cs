using System.Linq;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.WelveNix;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.GeologicalData
{
    /// <summary>
    /// A static (surface) mesh of a space: the WelveNix mesh with its attributes, the Unity mesh
    /// built from it and the renderer parts it is shown with.
    /// </summary>
    public sealed class MelveNexStaticMeshData : MelveNexContentBase
    {
        public StaticMeshState MeshState;

        /// <summary>
        /// The mesh as read, with every vertex and cell attribute.
        /// </summary>
        public readonly WelveNixMesh FullWelveNixMesh;

        public Mesh UnityMesh;
        public Material Material;
        public MeshFilter MeshFilter;
        public MeshRenderer MeshRenderer;
        public MeshCollider MeshCollider;

        /// <summary>
        /// The renderer outlined when the mesh is too dense to outline itself.
        /// </summary>
        public Renderer BoundsRenderer;

        public override MelveNexContentType Type => MelveNexContentType.StaticMesh;

        public override BaseState BaseState
        {
            get => MeshState;
            protected set => MeshState = (StaticMeshState)value;
        }

        /// <summary>
        /// The mesh colour is kept in the state, so setting it queues an update.
        /// </summary>
        public Color MainColor
        {
            get => MeshState.Color;
            set => MeshState.SetColor(value);
        }

        /// <summary>
        /// Number of vertices of the shown mesh, or of the loaded mesh while none is shown.
        /// </summary>
        public int VertexCount => UnityMesh != null ? UnityMesh.vertexCount : FullWelveNixMesh?.Vertices.Length ?? 0;

        /// <summary>
        /// Vertices per cell; a fine triangle mesh has about 0.5.
        /// </summary>
        public float VertexToCellRatio
        {
            get
            {
                var vertexCount = VertexCount;
                var cellCount = UnityMesh != null ? UnityMesh.triangles.Length / 3 : (FullWelveNixMesh?.Cells.Length ?? 0) / 3;
                return cellCount == 0 ? 0f : (float)vertexCount / cellCount;
            }
        }

        /// <param name="dataId">The mesh's data address, e.g. "static_mesh/42".</param>
        /// <param name="welveNixMesh">Triangle cells; its vertices are placed with its scaling.</param>
        /// <param name="melveNexContentCounter">Index of this mesh among the meshes of one data file.</param>
        public MelveNexStaticMeshData(string dataId, WelveNixMesh welveNixMesh, int melveNexContentCounter = 0) :
            base(dataId, melveNexContentCounter)
        {
            FullWelveNixMesh = welveNixMesh;
            if (welveNixMesh != null)
            {
                UnityMesh = new Mesh
                {
                    name = dataId,
                    vertices = welveNixMesh.VerticesGame,
                    triangles = welveNixMesh.Cells.Length % 3 == 0 ? welveNixMesh.Cells : welveNixMesh.Cells.Take(welveNixMesh.Cells.Length / 3 * 3).ToArray()
                };
                UnityMesh.RecalculateNormals();
            }

            MeshState = new StaticMeshState(this);
            RootState = MeshState;
        }
    }
}
