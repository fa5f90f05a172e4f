using System.Collections;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    //Needs to be in a static class (I am unable to have one of these as a public class variable of a component - crappy serialization)
    public static class TubesDrawer
    {
        /// <summary>
        /// The renderer gets a copy of a copy of the shared vertex-colour material, so editing it
        /// never touches the loader's material.
        /// </summary>
        public static void SetTubeRendererDataAndBakeCollider(TubeRenderer tubeRenderer, Vector3[] controlPoints, Color32[] pointColors, float radius = 0.1f)
        {
            var newMaterial = new Material(MelveNexLoader.StandardMaterialVertexColor);
            tubeRenderer.GetComponent<Renderer>().sharedMaterial = new Material(newMaterial);
            tubeRenderer.points = controlPoints;
            tubeRenderer.colors = pointColors;
            tubeRenderer.radius = radius;
            // The collider is baked non-convex, and the baking happens in a later frame, so the
            // MeshCollider has no new shape until the coroutine finishes.
            StaticCoroutineManager.StartCoroutine(BakeMeshCollider(tubeRenderer.mesh, tubeRenderer.gameObject.GetComponent<MeshCollider>(), false));
        }

        /// <summary>
        /// This runs Physics.BakeMesh off the main thread. It holds only an instance ID and a flag,
        /// because the job struct cannot hold managed references.
        /// </summary>
        private struct BakeJob : IJobParallelFor
        {
            private int _meshId;
            private bool _convex;
            
            public BakeJob(int meshId, bool convex)
            {
                _convex = convex;
                _meshId = meshId;
            }
            
            public void Execute(int index)
            {
                Physics.BakeMesh(_meshId, _convex);
            }
        }
        
        private static IEnumerator BakeMeshCollider(Mesh unityMesh, MeshCollider collider, bool convex)
        {
            //Send the job!
            int id = unityMesh.GetInstanceID();
            var job = new BakeJob(id, convex);
            // A length of 1 with a batch size of 1 makes the mesh bake exactly once, on a worker
            // thread.
            JobHandle handleCalculate = job.Schedule(1, 1);

            //Wait until in another thread
            yield return new WaitWhile(()=>!handleCalculate.IsCompleted);
            // Complete is still required after IsCompleted becomes true, so that the job system
            // releases the handle.
            handleCalculate.Complete();
            
            //Baking happens in parallel but in a separate thread, the collider baking must happen in the main thread
            if (collider != null)
            {
                // Assigning the same mesh that was just baked lets the collider reuse the cooked
                // data instead of rebaking on the main thread.
                collider.sharedMesh = unityMesh;
                if (convex)
                {
                    collider.convex = true;
                    // Convex colliders are also made triggers, so they detect overlaps but do not
                    // block movement.
                    collider.isTrigger = true;
                }
            }

            Debug.Log($"Finished Baking");
            
            yield return null;
        }
    }
}
