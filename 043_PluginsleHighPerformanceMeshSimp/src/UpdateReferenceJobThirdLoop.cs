/*
 * Runs a single-threaded prefix sum over per-vertex triangle counts to give each vertex its
 * starting offset into refs, clearing tcount for FourthLoop. Example: counts 2, 3, 1 give tstart
 * 0, 2, 5 and a total of 6.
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
    public struct UpdateReferenceJobThirdLoop : IJob
    {
        // → 処理後のmeshVertices
        internal NativeArray<Vertex> vertices;
        
        internal int vertexCount;
        
        internal NativeArray<int> tstartField;
       
        public void Execute()
        {
            // Only the first vertexCount vertices are laid out.
            int vertexCount = this.vertexCount; 
            // re-assign start indices while clearing counts
            int s = 0;
            for (int i = 0; i < vertexCount; i++)
            {
                Vertex v = vertices[i];
                v.tstart = s;
                s += v.tcount;
                v.tcount = 0;
                vertices[i] = v;
            }
            // The total number of references, which is the number of ref slots the slices need.
            tstartField[0] = s;
        }
        
    }
}
