/*
 * Runs, as a single Unity job, the preparatory step of a quadric-error simplifier. First it clears
 * every vertex quadric. Then it adds each triangle's plane to its three vertices while storing the
 * triangle's unit normal. Only after all triangles are summed does it rate each edge from the two
 * finished quadrics through MSHPUtils.CalculateErrorOptimal. The caller owns both NativeArrays,
 * which are changed in place, and only the first vertexCount and triangleCount entries are
 * touched.
 */
using Unity.Collections;
using Unity.Jobs;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Math.MathHelper;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    /// Builds each vertex's error quadric from the planes of its triangles, then gives every
    /// triangle the collapse error of its three edges (err0: v0-v1, err1: v1-v2, err2: v2-v0) and
    /// the smallest of them in err3. The results are left in vertices and triangles.
    /// </summary>
    internal struct MSHPUpdateMeshBorderEdgesJob : IJob
    {
        private readonly bool _preserveSurfaceCurvature;
        private readonly int _vertexCount;
        private readonly int _triangleCount;

        internal NativeArray<Vertex> vertices;
        internal NativeArray<Triangle> triangles;

        public MSHPUpdateMeshBorderEdgesJob(bool preserveSurfaceCurvature, int vertexCount, NativeArray<Vertex> vertices,
            int triangleCount, NativeArray<Triangle> triangles)
        {
            _preserveSurfaceCurvature = preserveSurfaceCurvature;
            _vertexCount = vertexCount;
            _triangleCount = triangleCount;
            // A NativeArray is a handle, so the job's copies share the caller's memory and the
            // results are there once the job completes.
            this.vertices = vertices;
            this.triangles = triangles;
        }

        public void Execute()
        {
            // Quadrics are sums, so they start from zero.
            for (var i = 0; i < _vertexCount; i++)
            {
                // The indexer returns a copy of the struct, so every change must be written back,
                // here and in each loop below; without the write-back it is lost.
                Vertex vertex = vertices[i];
                vertex.q = new SymmetricMatrix();
                vertices[i] = vertex;
            }

            for (var i = 0; i < _triangleCount; i++)
            {
                Triangle triangle = triangles[i];
                Vector3d p0 = vertices[triangle.v0].p;
                Vector3d n = vertices[triangle.v1].p - p0;
                Vector3d m = vertices[triangle.v2].p - p0;

                Vector3d.Cross(ref n, ref m, out Vector3d normal);
                normal.Normalize();
                triangle.n = normal;
                triangles[i] = triangle;

                // The plane is n·x + d = 0 with d = -n·p0. For example, p0 (0,0,2), p1 (1,0,2) and
                // p2 (0,1,2) give n (1,0,0), m (0,1,0), the normal (0,0,1) and d = -2.
                var planeQuadric = new SymmetricMatrix(normal.x, normal.y, normal.z, -Vector3d.Dot(ref normal, ref p0));
                // A vertex shared by k triangles ends up with the sum of k plane quadrics.
                AddQuadric(triangle.v0, planeQuadric);
                AddQuadric(triangle.v1, planeQuadric);
                AddQuadric(triangle.v2, planeQuadric);
            }

            // This must be a separate pass: an edge's error needs both end quadrics complete, and
            // during the first loop a later triangle could still add to them.
            for (var i = 0; i < _triangleCount; i++)
            {
                Triangle triangle = triangles[i];
                Vertex v0 = vertices[triangle.v0];
                Vertex v1 = vertices[triangle.v1];
                Vertex v2 = vertices[triangle.v2];

                triangle.err0 = MSHPUtils.CalculateErrorOptimal(v0, v1, _preserveSurfaceCurvature).error;
                triangle.err1 = MSHPUtils.CalculateErrorOptimal(v1, v2, _preserveSurfaceCurvature).error;
                triangle.err2 = MSHPUtils.CalculateErrorOptimal(v2, v0, _preserveSurfaceCurvature).error;
                // err3 is the triangle's cheapest collapse; errors 0.5, 0.2 and 0.9 give 0.2.
                triangle.err3 = Min(triangle.err0, triangle.err1, triangle.err2);
                triangles[i] = triangle;
            }
        }

        private void AddQuadric(int vertexIndex, SymmetricMatrix quadric)
        {
            Vertex vertex = vertices[vertexIndex];
            vertex.q += quadric;
            vertices[vertexIndex] = vertex;
        }
    }
}
