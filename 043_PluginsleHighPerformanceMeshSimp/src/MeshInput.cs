using Unity.Collections;
using UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Utility;
using static UnityMeshSimplifier.Plugins.leHighPerformanceMeshSimplifier.MeshSimplifierSingle.Internal;

namespace Plugins.leHighPerformanceMeshSimplifier
{
    /// <summary>
    /// The mesh being simplified, handed from one iteration of MSHPUpdateMesh.UpdateMesh to the
    /// next: the managed vertex, triangle and reference arrays, and the persistent native copies
    /// that iteration 0 allocates and later iterations reuse.
    /// </summary>
    internal class MeshInput
    {
        internal ResizableArray<Vertex> vertices;
        internal ResizableArray<Triangle> triangles;
        internal ResizableArray<Ref> refs;

        internal NativeArray<Vertex> verticesNative;
        internal NativeArray<Triangle> trianglesNative;
    }
}
