using System;
using Unity.Collections;
using Unity.Jobs;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    /// Smart link: border vertices closer than the link distance are welded, so a mesh split at
    /// seams (e.g. per UV island) simplifies as one surface. Every triangle corner of the later
    /// vertex is pointed at the earlier one, and both lose their border flag and are marked as a
    /// UV seam (no UVs are given here, so their UVs count as different).
    /// </summary>
    internal struct MSHPUpdateMeshSmartLinkJob : IJob
    {
        private readonly int _vertexCount;
        private readonly MSHPUpdateMesh.MeshInitOutput _meshInitOutput;

        private NativeArray<Vertex> _vertices;
        private NativeArray<Ref> _refs;
        private NativeArray<Triangle> _triangles;

        public MSHPUpdateMeshSmartLinkJob(int vertexCount, NativeArray<Vertex> vertices, NativeArray<Ref> refs,
            NativeArray<Triangle> triangles, MSHPUpdateMesh.MeshInitOutput meshInitOutput)
        {
            _vertexCount = vertexCount;
            _vertices = vertices;
            _refs = refs;
            _triangles = triangles;
            _meshInitOutput = meshInitOutput;
        }

        public void Execute()
        {
            var borderVertices = new BorderVertex[Math.Max(_meshInitOutput.borderVertexCount, 0)];
            double width = _meshInitOutput.borderMaxX - _meshInitOutput.borderMinX;
            // All border vertices at one x (or none) give no width; any positive width then puts
            // them all in one hash window and only the distance test decides.
            if (!(width > 0))
            {
                width = 1;
            }

            // Each border vertex is hashed by its x position mapped onto the int range, so
            // sorting by hash sorts by x.
            int borderCount = 0;
            for (var i = 0; i < _vertexCount && borderCount < borderVertices.Length; i++)
            {
                if (!_vertices[i].borderEdge) continue;
                var hash = (int)(((_vertices[i].p.x - _meshInitOutput.borderMinX) / width * 2.0 - 1.0) * int.MaxValue);
                borderVertices[borderCount++] = new BorderVertex(i, hash);
            }

            if (borderCount < 2) return;

            Array.Sort(borderVertices, 0, borderCount, BorderVertexComparer.instance);

            // The link distance in hash units; x farther apart than this cannot be within reach.
            double linkDistance = Math.Sqrt(_meshInitOutput.vertexLinkDistanceSqr);
            long hashMaxDistance = Math.Max((long)Math.Min(linkDistance / width * 2.0 * int.MaxValue, long.MaxValue / 4), 1);

            for (var i = 0; i < borderCount; i++)
            {
                int index = borderVertices[i].index;
                if (index == -1) continue;

                for (var j = i + 1; j < borderCount; j++)
                {
                    int otherIndex = borderVertices[j].index;
                    if (otherIndex == -1) continue;
                    if ((long)borderVertices[j].hash - borderVertices[i].hash > hashMaxDistance) break;

                    Vertex vertex = _vertices[index];
                    Vertex other = _vertices[otherIndex];
                    double dx = vertex.p.x - other.p.x;
                    double dy = vertex.p.y - other.p.y;
                    double dz = vertex.p.z - other.p.z;
                    if (dx * dx + dy * dy + dz * dz > _meshInitOutput.vertexLinkDistanceSqr) continue;

                    // Linked once only, and never the anchor of a later pass.
                    borderVertices[j].index = -1;

                    vertex.borderEdge = false;
                    other.borderEdge = false;
                    vertex.uvSeamEdge = true;
                    other.uvSeamEdge = true;
                    _vertices[index] = vertex;
                    _vertices[otherIndex] = other;

                    for (var k = 0; k < other.tcount; k++)
                    {
                        Ref reference = _refs[other.tstart + k];
                        Triangle triangle = _triangles[reference.tid];
                        triangle[reference.tvertex] = index;
                        _triangles[reference.tid] = triangle;
                    }
                }
            }
        }
    }
}
