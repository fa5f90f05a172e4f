/*
 * Counts, for each vertex, how many triangle corners reference it, one triangle per index. It
 * needs tcount zeroed first by FirstLoop. A vertex used by four triangles ends with tcount 4,
 * which ThirdLoop then turns into slice offsets.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityMeshSimplifier;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    ///     <para>Unityの新しい<b>Jobsystem</b>に統合します。</para>
    ///     <para><b>Burstcompiler</b>の使用を前提にしています。</para>
    /// </summary>
    [BurstCompile]
    public struct UpdateReferenceJobSecondLoop : IJobFor
    {
        internal NativeArray<Triangle> triangles;
        /// <summary>
        /// Writes go to the three corner vertices, not to the element at index.
        /// </summary>
        [NativeDisableParallelForRestriction]
        internal NativeArray<Vertex> vertices;
        
        public void Execute(int index)
        {
            Triangle tri = triangles[index];
            int v0 = tri.v0;
            Vertex vertexData = vertices[v0];
            vertexData.tcount++;
            vertices[v0] = vertexData;
            
            vertexData = vertices[tri.v1];
            vertexData.tcount++;
            vertices[tri.v1] = vertexData;
            
            vertexData = vertices[tri.v2];
            vertexData.tcount++;
            vertices[tri.v2] = vertexData;
        }   
    }
}
