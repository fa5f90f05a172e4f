using Unity.Jobs;
using UnityEngine;

namespace MelveNex.Modules.TexturedMesh
{
    /// <summary>
    /// Holds a mesh instance ID rather than a Mesh, so the struct stays blittable for the job
    /// system; Physics.BakeMesh accepts that ID.
    /// </summary>
    internal struct BakeJob : IJobParallelFor
    {
        int _meshId;             // This is basically a "pointer" to the Mesh data.
        bool _convex;

        public BakeJob(int meshId, bool convex) {

            _convex = convex;
            _meshId = meshId;
        }

        /// <summary>
        /// The index is not used; every execution bakes the one mesh given to the constructor.
        /// </summary>
        public void Execute(int index)
        {
            // Arguments:
            //	Response 1 meshID - The mesh must be readable.
            //  Response 2 convex - Should a convex mesh be generated?
            Physics.BakeMesh(_meshId, _convex);
        }
    }
}
