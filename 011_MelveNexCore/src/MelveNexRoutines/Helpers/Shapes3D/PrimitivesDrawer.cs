/*
 * Static helpers that issue immediate-mode debug drawing through the Draw API on each call: curved
 * lines, labels, wire spheres and meshes, and orientation planes with strike and dip lines. Most
 * use Draw.ingame inside InLocalSpace and WithLineWidth scopes, so coordinates are in the given
 * transform's space and the settings revert when each using block ends. A separate path configures
 * a TubeRenderer, then runs a coroutine that schedules a one-item bake job, waits for it, and
 * assigns the mesh to the collider.
 */
using System.Collections;
using System.Collections.Generic;
using Drawing;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.PrimalRoutines;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D
{
    public static class PrimitivesDrawer
    {
        public static void DrawStylizedCurvedLine(Vector3 a, 
            Vector3 b, 
            Vector3 curvatureDirection = default, 
            Color color = default, 
            float percentageAB = 0.2f, 
            float curvature = 0.15f)
        {
            // default(Color) is transparent black, so passing that value explicitly also gives
            // gray.
            if (color == default(Color)) color = Color.gray;
            var distance = Vector3.Distance(a, b);
            // For example, a=(0,0,0), b=(10,0,0), direction up and the default values give
            // p=(0,1.5,0) and a midpoint of (2,1.5,0), through which the Catmull-Rom curve passes.
            var p = curvatureDirection * distance * curvature;
            var midPoint = Vector3.Lerp(a, b, percentageAB) + p;

            Draw.ingame.CatmullRom(new List<Vector3> { a, midPoint, b }, color);
        }

        public static void DrawLabel2D(Transform probeTransform, string text, Color color = default)
        {
            if (color == default(Color)) color = Color.white;

            using (Draw.ingame.InLocalSpace(probeTransform))
            {
                // The label sits 0.1 along each local axis from the probe's origin.
                Draw.ingame.Label2D(Vector3.one * 0.1f, text, color);
            }
        }

        public static void DrawLabel2D(Vector3 labelPos, string text, Color color = default)
        {
            if (color == default(Color)) color = Color.white;
            Draw.ingame.Label2D(labelPos, text, color);
        }

        public static void DrawWireMesh(GameObject gameObject, Mesh mesh)
        {
            using (Draw.InLocalSpace(gameObject.transform))
            {
                Draw.WireMesh(mesh);
            }
        }

        public static void DrawSphereOutline(Vector3 center, float radius)
        {
            Draw.ingame.WireSphere(center, radius);
        }

        /// <summary>
        /// Inside InLocalSpace, center and radius are read in the given transform's local space,
        /// not in world space.
        /// </summary>
        public static void DrawSphereOutline(Vector3 center, float radius, Transform transform, Color color, float lineWidth = 1f)
        {
            using (Draw.ingame.WithLineWidth(lineWidth))
            {
                using (Draw.InLocalSpace(transform))
                {
                    Draw.ingame.WireSphere(center, radius, color);
                }
            }
        }

        /// <summary>
        /// Draws a tiny black plane at center in probe space and a cross of two lines, each of
        /// length 1, in the orientation plane's space.
        /// </summary>
        public static void DrawOrientation(Vector3 center, float radius, Transform probeTransform, Transform orientationPlane)
        {
            using (Draw.ingame.WithLineWidth(2f))
            {
                using (Draw.ingame.InLocalSpace(probeTransform))
                {
                    Draw.ingame.PlaneWithNormal(center, Quaternion.identity, new float2(0.01f, 0.01f), Color.black);
                }

                using (Draw.ingame.InLocalSpace(orientationPlane))
                {
                    Draw.ingame.Line(Vector3.left * 0.5f, Vector3.right * 0.5f, Color.black);
                    Draw.ingame.Line(Vector3.up * 0.5f, Vector3.down * 0.5f, Color.black);
                }
            }
        }

        public static void DrawOrientation(Vector3 center, float radius, Transform probeTransform,
            Transform orientationPlane, Vector3 strikeVector, Vector3 dipVector)
        {
            using (Draw.ingame.WithLineWidth(2f))
            {
                using (Draw.ingame.InLocalSpace(probeTransform))
                {
                    Draw.ingame.PlaneWithNormal(center, Quaternion.identity, new float2(0.01f, 0.01f), Color.black);
                }

                using (Draw.ingame.InLocalSpace(probeTransform))
                {
                    // World-space strike and dip are converted into probe-local directions because
                    // drawing happens in probe space. The strike line runs from +0.45 to -0.45
                    // through the origin, and the dip line runs 0.3 out from it. A near-zero
                    // vector normalizes to zero and collapses its line.
                    Draw.ingame.Line(probeTransform.InverseTransformDirection(strikeVector.normalized) * 0.45f, probeTransform.InverseTransformDirection(-1 * strikeVector.normalized) * 0.45f, Color.black);
                    Draw.ingame.Line(Vector3.zero, probeTransform.InverseTransformDirection(dipVector.normalized) * 0.3f, Color.black);
                }
            }
        }

        /// <summary>
        /// Draws a plane rotated by the input point's gempyLocalPositionGameObject rotation and a
        /// solid circle of radius 0.5, then a 0.9-long strike line through the origin, all in the
        /// orientation object's local space.
        /// </summary>
        public static void DrawOrientation(Orientation orientation)
        {
            var transform = orientation.GameObject.transform;

            var inputVector = orientation.InputPoint.StrikeVector;
            using (Draw.ingame.InLocalSpace(transform))
            {
                using (Draw.ingame.WithLineWidth(1))
                {
                    Draw.ingame.PlaneWithNormal(Vector3.zero, orientation.InputPoint.gempyLocalPositionGameObject.transform.rotation, new float2(0.1f,0.1f), Color.black);
                    Draw.ingame.SolidCircle(Vector3.zero, Vector3.up, 0.5f, Color.black);
                }
            }
            using (Draw.ingame.InLocalSpace(transform))
            {
                using (Draw.ingame.WithLineWidth(2f))
                {
                    Draw.ingame.Line(transform.InverseTransformDirection(inputVector.normalized) * 0.45f,
                        transform.InverseTransformDirection(-1 * inputVector.normalized) * 0.45f, Color.black);
                }
            }
        }

        /// <summary>
        /// Draws only a white 0.1 plane at center, with no strike line.
        /// </summary>
        public static void DrawOrientation(Vector3 center, Transform transform)
        {
            using (Draw.ingame.InLocalSpace(transform))
            {
                using (Draw.ingame.WithLineWidth(2f))
                {
                    Draw.ingame.PlaneWithNormal(center, Quaternion.identity, new float2(0.1f, 0.1f), Color.white);
                }
            }
        }

        public static void DrawOrientation(Vector3 center, Transform transform, Vector3 strikeVector)
        {
            using (Draw.ingame.InLocalSpace(transform))
            {
                using (Draw.ingame.WithLineWidth(2f))
                {
                    Draw.ingame.PlaneWithNormal(center, Quaternion.identity, new float2(0.1f, 0.1f), Color.black);
                }
            }
            using (Draw.ingame.InLocalSpace(transform))
            {
                using (Draw.ingame.WithLineWidth(2f))
                {
                    Draw.ingame.Line(transform.InverseTransformDirection(strikeVector.normalized) * 0.45f, transform.InverseTransformDirection(-1 * strikeVector.normalized) * 0.45f, Color.black);
                }
            }
        }

        public static void DrawFoo(Vector3 dip, Vector3 pos)
        {
            // Draws in world space from pos to pos plus dip, so the line's length equals the dip
            // vector's magnitude.
            Draw.ingame.Line(pos, pos + dip, Color.blue);
        }

        public static void SetTubeRendererDataAndBakeCollider(TubeRenderer tubeRenderer, Vector3[] controlPoints, Color32[] pointColors, float radius = 0.1f)
        {
            // The renderer gets its own material copy of the loader's vertex-color material, so
            // changes to it do not touch other renderers.
            var newProbeMaterial = new Material(MelveNexLoader.StandardMaterialVertexColor);
            tubeRenderer.GetComponent<Renderer>().sharedMaterial = new Material(newProbeMaterial);

            tubeRenderer.points = controlPoints;
            tubeRenderer.colors = pointColors;
            tubeRenderer.radius = radius;

            // The collider bake runs as a coroutine on StaticCoroutineManager, so the collider
            // receives the mesh at least one frame after this call returns.
            StaticCoroutineManager.StartCoroutine(BakeMeshCollider(tubeRenderer.mesh, tubeRenderer.gameObject.GetComponent<MeshCollider>(), false));
        }

        private static IEnumerator BakeMeshCollider(Mesh unityMesh, MeshCollider collider, bool convex)
        {
            // Physics.BakeMesh takes an instance ID rather than a Mesh, which lets the bake run
            // inside a job.
            var meshId = unityMesh.GetInstanceID();

            var job = new BakeJob(meshId, convex);
            // One iteration with batch size 1, so Execute runs once with index 0.
            var handleCalculate = job.Schedule(1, 1);

            // Polls every frame until the job finishes; Complete is still required before the main
            // thread uses the baked data.
            yield return new WaitWhile(() => !handleCalculate.IsCompleted);

            handleCalculate.Complete();

            // A missing or destroyed collider skips assignment. When convex is true, the collider
            // is also made a trigger.
            if (collider != null)
            {
                collider.sharedMesh = unityMesh;
                if (convex)
                {
                    collider.convex = true;
                    collider.isTrigger = true;
                }
            }

            yield return null;
        }

        /// <summary>
        /// A single-iteration job that bakes collision data for the mesh identified by _meshId.
        /// </summary>
        private struct BakeJob : IJobParallelFor
        {
            private int _meshId;
            private bool _convex;
                
            // Constructor.
            public BakeJob(int meshId, bool convex)
            {
                _convex = convex;
                _meshId = meshId;
            }
            
            public void Execute(int index) => Physics.BakeMesh(_meshId, _convex);
        }
    }
}
