/*
 * Sets a tube renderer's points, colors, radius and a vertex-color material, then bakes its mesh
 * for physics on a job. Once the job is done, the mesh is handed to the object's MeshCollider. The
 * coroutine relies on StaticCoroutineManager.Setup having run.
 */
using System.Collections;
using MelveNex.Core.PrimalRoutines;
using Unity.Jobs;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    public static class TubesDrawer
    {
        public static void SetTubeRendererDataAndBakeCollider(TubeRenderer tubeRenderer, Vector3[] controlPoints, Color32[] pointColors, float radius = 0.1f)
        {
            var gradientMat = new Material(MelveNexLoader.StandardMaterialVertexColor);
            tubeRenderer.GetComponent<Renderer>().sharedMaterial = new Material(gradientMat);
            tubeRenderer.points = controlPoints;
            tubeRenderer.colors = pointColors;
            tubeRenderer.radius = radius;

            // The mesh and collider are read here, when the coroutine starts, not when baking
            // finishes.
            StaticCoroutineManager.StartCoroutine(BakeMeshCollider(tubeRenderer.mesh, tubeRenderer.gameObject.GetComponent<MeshCollider>()));
        }

        private static IEnumerator BakeMeshCollider(Mesh unityMesh, MeshCollider collider, bool convex = false)
        {
            int meshId = unityMesh.GetInstanceID();
            BakeJob job = new BakeJob(meshId, convex);

            // With a length of 1 and a batch size of 1, Execute runs exactly once, with index 0.
            JobHandle handleCalculate = job.Schedule(1, 1);

            // Polling once per frame keeps the main thread unblocked while the job runs; Complete
            // then syncs the finished handle with the job system.
            yield return new WaitWhile(() => { return !handleCalculate.IsCompleted; });
            handleCalculate.Complete();

            // Objects without a MeshCollider skip the assignment; assigning the mesh after
            // BakeMesh lets Unity reuse the baked data.
            if (collider != null)
            {
                collider.sharedMesh = unityMesh;
                if (convex)
                {
                    collider.convex = true;
                    collider.isTrigger = true;
                }
            }
            Debug.Log("Finished Baking");
            yield return null;
        }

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
    }
}
