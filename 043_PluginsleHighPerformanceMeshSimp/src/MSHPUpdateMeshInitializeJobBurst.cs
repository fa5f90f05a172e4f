/*
 * Marks border vertices of a mesh in one Burst-compiled job and counts them, and when smart
 * linking is on it also records the smallest and largest X among border vertices. The constructor
 * stores the inputs and allocates a one-element persistent output, Execute writes the result into
 * it, and the owner must call Deallocate after reading it. InitializeMesh clears three edge flags
 * on every vertex, then LoopAllVertex walks each vertex's triangle range in refs. For each vertex,
 * Vsize counts how often each corner vertex appears, and UpdateBorderFields flags every vertex
 * seen exactly once. Each vertex's tstart and tcount must already index its slice of refs, as the
 * UpdateReferenceJob loops build.
 */
using Unity.Burst;
using Unity.Jobs;
using UnityEngine;
using UnityMeshSimplifier;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;
using Unity.Collections;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    ///     <para>Unityの新しい<b>Jobsystem</b>に統合します。</para>
    ///     <para><b>Burstcompiler</b>の使用を前提にしています。</para>
    /// </summary>
    [BurstCompile]
    internal struct MSHPUpdateMeshInitializeJobBurst : IJob
    {
        /// <summary>
        /// Number of corner indices read from each triangle in Vsize.
        /// </summary>
        private const int TriangleVertexCount = 3;
        /// <summary>
        /// Only squared into vertexLinkDistanceSqr of the output here.
        /// </summary>
        private double _vertexLinkDistanceArg;
        private bool _enableSmartLink;
        private NativeArray<Ref> _refsArg;
        private int _vertexCount;

        // mshpFork
        private NativeArray<Vertex> _vertices;
        private NativeArray<Triangle> _triangles;
        /// <summary>
        /// Holds the single result at index 0; read it only after the job completes.
        /// </summary>
        internal NativeArray<MSHPUpdateMesh.MeshInitOutput> MeshInitOutput;
        #region Job Methods
        public MSHPUpdateMeshInitializeJobBurst(double vertexLinkDistanceArg, bool enableSmartLink,
            NativeArray<Ref> refsArg, int vertexCount,
            NativeArray<Vertex> vertices, NativeArray<Triangle> triangles)
        {
            _vertexLinkDistanceArg = vertexLinkDistanceArg;
            _enableSmartLink       = enableSmartLink;
            _vertexCount           = vertexCount;
            _refsArg               = refsArg;
            _vertices              = vertices;
            _triangles             = triangles;
            // A persistent allocation outlives the job, so it stays allocated until Deallocate
            // runs.
            MeshInitOutput         = new NativeArray<MSHPUpdateMesh.MeshInitOutput>(1, Allocator.Persistent);
        }

        public void Execute()
        {
            MeshInitOutput[0] = InitializeMesh(_vertexLinkDistanceArg, _enableSmartLink,
                _refsArg, _vertexCount,
                _vertices, _triangles);
        }

        /// <summary>
        /// Disposes only the output array; the vertex, triangle and ref arrays are left to their
        /// owner.
        /// </summary>
        internal void Deallocate()
        {
            MeshInitOutput.Dispose();
        }
        #endregion

        // Analyzes mesh and determines border edges, border vertices, and other information
        private static MSHPUpdateMesh.MeshInitOutput InitializeMesh(double vertexLinkDistanceArg, bool enableSmartLink,
            NativeArray<Ref> refsArg, int vertexCount, NativeArray<Vertex>
                vertices, NativeArray<Triangle> triangles)
        {
            // Reset vertex values
            for (int i = 0; i < vertexCount; i++)
            {
                // The indexer returns a copy of the struct, so the change only takes effect
                // through the write-back below.
                Vertex v = vertices[i];
                v.borderEdge     = false;
                v.uvSeamEdge     = false;
                v.uvFoldoverEdge = false;
                vertices[i]      = v;
            }

            MSHPUpdateMesh.MeshInitOutput meshInitOutput = LoopAllVertex(vertexLinkDistanceArg, enableSmartLink,
                refsArg, vertexCount,
                vertices, triangles);
            return meshInitOutput;
        }


        private static MSHPUpdateMesh.MeshInitOutput LoopAllVertex(double vertexLinkDistanceArg,
            bool enableSmartLink, NativeArray<Ref> refs, int vertexCount
            , NativeArray<Vertex> vertices, NativeArray<Triangle> triangles)
        {
            // Min and max start at opposite extremes so the first border vertex replaces both;
            // they stay at these extremes if no border vertex is found or smart linking is off.
            // For example, a link distance of 0.5 stores 0.25.
            var meshInitOutput = new MSHPUpdateMesh.MeshInitOutput
            {
                borderVertexCount     = 0,
                borderMaxX            = double.MinValue,
                borderMinX            = double.MaxValue,
                vertexLinkDistanceSqr = vertexLinkDistanceArg * vertexLinkDistanceArg
            };
            // The triangles of vertex i are refs[tstart] through refs[tstart + tcount - 1].
            for (int i = 0; i < vertexCount; i++)
            {
                int tstart = vertices[i].tstart;
                int tcount = vertices[i].tcount;
                (int vidCount, NativeList<int> vids, NativeList<int> vidRef) vertexFields = Vsize(triangles, tcount, refs, tstart);
                // vidsはシーケンシャル(start, end)保証はない
                meshInitOutput = UpdateBorderFields(enableSmartLink, vertices, meshInitOutput, vertexFields);
            }

            return meshInitOutput;
        }

        /// <summary>
        /// vidRef lists the distinct corner vertices in first-seen order and vids their occurrence
        /// counts. Example: vertex 0 in triangles (0,1,2) and (0,2,3) gives vidRef [0,1,2,3] and
        /// vids [2,1,2,1].
        /// </summary>
        private static (int vidCount, NativeList<int> vids, NativeList<int> vidRef) Vsize(NativeArray<Triangle> triangles, int tcount, NativeArray<Ref> refs, int tstart)
        {
            var vids   = new NativeList<int>(8, Allocator.Temp);
            var vidRef = new NativeList<int>(8, Allocator.Temp);
            int vidCount = 0;
            for (int j = 0; j < tcount; j++)
            {
                int tid = refs[tstart + j].tid;
                for (var ti = 0; ti < TriangleVertexCount; ti++)
                {
                    int vid = 0;
                    var tri = triangles[tid];
                    int vcid = tri[ti];
                    // A linear search that leaves vid equal to vidCount when vcid has not been
                    // seen.
                    for (; vid < vidCount; vid++)
                    {
                        if (vidRef[vid] == vcid)
                        {
                            break;
                        }
                    }
                    if (vid == vidCount)
                    {
                        const int tmpIncrementVar = 1;
                        vids.Add(tmpIncrementVar);
                        vidRef.Add(vcid);
                        vidCount++;
                    }
                    else
                    {
                        int tmpIncrementVar = vid;
                        // Increments the count of an already-seen vertex.
                        vids[vid] = vids[tmpIncrementVar] + 1;
                    }
                }
            }
            return (vidCount, vids, vidRef);
        }
        
        /// <summary>
        /// A neighbour seen once shares only one triangle with the centre vertex, so that edge is
        /// open. The centre itself is also flagged when it belongs to a single triangle, and
        /// borderVertexCount grows on every flagging, so a vertex flagged from two centres adds
        /// two.
        /// </summary>
        private static MSHPUpdateMesh.MeshInitOutput UpdateBorderFields(bool enableSmartLink, NativeArray<Vertex> vertices,
            MSHPUpdateMesh.MeshInitOutput meshInitOutput,
            (int vidCount, NativeList<int> vids, NativeList<int> vidRef) vertexFields)
        {
            MSHPUpdateMesh.MeshInitOutput meshInit = meshInitOutput;
            for (int i = 0; i < vertexFields.vidCount; i++)
            {
                if (vertexFields.vids[i] == 1)
                {
                    //nonshared pair
                    int vertId = vertexFields.vidRef[i];
                    Vertex vertex = vertices[vertId];
                    vertex.borderEdge = true;
                    meshInit.borderVertexCount++;
                    // The X extent is only tracked when smart linking is enabled.
                    if (enableSmartLink)
                    {
                        if (vertex.p.x < meshInit.borderMinX)
                        {
                            meshInit.borderMinX = vertex.p.x;
                        }
                        if (vertex.p.x > meshInit.borderMaxX)
                        {
                            meshInit.borderMaxX = vertex.p.x;
                        }
                    }
                    vertices[vertId] = vertex;
                }
            }

            return meshInit;
        }
    }
}
