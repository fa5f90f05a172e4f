/*
 * Fills each vertex's slice of refs with (triangle index, corner) pairs, one triangle per index.
 * ThirdLoop has already set tstart and cleared tcount, so tcount serves as a cursor into the
 * slice. After all triangles run, tcount again equals the vertex's triangle count. Example: a
 * vertex with tstart 5 gets its first triangle in refs[5] and its second in refs[6].
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityMeshSimplifier;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    ///     <para>Unityの新しい<b>Jobsystem</b>に統合します。</para>
    ///     <para><b>Burstcompiler</b>の使用を前提にしています。</para>
    /// </summary>
    [BurstCompile]
    public struct UpdateReferenceJobFourthLoop : IJobFor
    {
        // → 処理後のmeshVertices
        [NativeDisableParallelForRestriction]
        internal NativeArray<Vertex> vertices;
        [ReadOnly]
        internal NativeArray<Triangle> triangles;
        /// <summary>
        /// Writes land at tstart + cursor positions of three different vertices, not at index.
        /// </summary>
        [NativeDisableParallelForRestriction]
        internal NativeArray<Ref> refs;
        public void Execute(int index)
        {
            
                // For each triangle, assign to the end of each vertex triangle reference list
   
                Triangle tri = triangles[index];
                int v0 = tri.v0;
                int v1 = tri.v1;
                int v2 = tri.v2;
                Vertex vertexDatav0 = vertices[v0];
                int v0t = vertexDatav0.tstart;
                // The post-increment returns the slot to fill and advances the cursor for the
                // vertex's next triangle.
                int v0index = vertexDatav0.tcount++;
                vertices[v0] = vertexDatav0;
                
                Vertex vertexDatav1 = vertices[v1];
                int v1t = vertexDatav1.tstart;
                int v1index = vertexDatav1.tcount++;
                vertices[v1] = vertexDatav1;
                
                Vertex vertexDatav2 = vertices[v2];
                int v2t = vertexDatav2.tstart;
                int v2index = vertexDatav2.tcount++;
                vertices[v2] = vertexDatav2;
                
                Ref r = refs[v0t + v0index];
                // The second argument is the corner (0, 1 or 2) at which this vertex sits in the
                // triangle.
                r.Set(index, 0);
                refs[v0t + v0index] = r;
                
                Ref r1 = refs[v1t + v1index];
                r1.Set(index, 1);
                refs[v1t + v1index] = r1;
                
                Ref r2 = refs[v2t + v2index];
                r2.Set(index, 2);
                refs[v2t + v2index] = r2;

        }
    }
}
