/*
 * Resets tstart and tcount of each vertex, one vertex per index, so SecondLoop can count triangles
 * from zero.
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
    public struct UpdateReferenceJobFirstLoop : IJobFor
    {
        /// <summary>
        /// Each Execute reads and writes only vertices[index].
        /// </summary>
        [NativeDisableParallelForRestriction]
        internal NativeArray<Vertex> vertices;
        
        public void Execute(int index)
        {
            Vertex v = vertices[index];
            v.tstart = 0;
            v.tcount = 0;
            vertices[index] = v;
        }
        
    }
}
