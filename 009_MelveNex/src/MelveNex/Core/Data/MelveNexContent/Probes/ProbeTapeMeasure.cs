/*
 * Tape measure probe drawn as a tube along a spline. The constructor instantiates the tape prefab
 * under the probe, makes it the first control point, and feeds spline output into the TubeRenderer
 * through a listener. Persistence runs in two steps. UnityTransformsToSerializableObject snapshots
 * control point local positions into ControlPointsStored, and the JSON property converts those to
 * System.Numerics vectors. On load, the setter converts them back into ControlPointsStored.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
using Vector3 = System.Numerics.Vector3;

namespace MelveNex.Core.Data.MelveNexContent.Probes
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ProbeTapeMeasure : ProbeBaseBlock
    {
        /// <summary>
        /// Null after JSON construction, so GameLength and WorldLength throw on a deserialized
        /// instance until it is set.
        /// </summary>
        private TubeRenderer TubeRenderer;
        public readonly SplineMaker SplineMaker;

        /// <summary>
        /// Builds fresh local positions on every read without touching ControlPointsStored.
        /// </summary>
        public UnityEngine.Vector3[] ControlPoints
        {
            get
            {
                var localControlPoints = new UnityEngine.Vector3[ControlPointsGameObjects.Count];
                for (var i = 0; i < ControlPointsGameObjects.Count; i++)
                {
                    localControlPoints[i] = ControlPointsGameObjects[i].transform.localPosition;
                }

                return localControlPoints;
            }
        }

        /// <summary>
        /// In this file, the bare name Vector3 refers to System.Numerics.Vector3. This property
        /// converts between that type and UnityEngine.Vector3 field by field.
        /// </summary>
        [JsonProperty("control_points_positions")]
        private Vector3[] ControlPointsToStore
        {
            get
            {
                var controlPointsToStore = new Vector3[ControlPointsStored.Length];
                for (var i = 0; i < ControlPointsStored.Length; i++)
                {
                    controlPointsToStore[i].X = ControlPointsStored[i].x;
                    controlPointsToStore[i].Y = ControlPointsStored[i].y;
                    controlPointsToStore[i].Z = ControlPointsStored[i].z;
                }

                return controlPointsToStore;
            }
            set
            {
                // A null JSON array throws here.
                var temp = new UnityEngine.Vector3[value.Length];
                for (var i = 0; i < value.Length; i++)
                {
                    temp[i].x = value[i].X;
                    temp[i].y = value[i].Y;
                    temp[i].z = value[i].Z;
                }

                ControlPointsStored = temp;
            }
        }

        public float GameLength => TubeRenderer.length;

        public float WorldLength
        {
            get
            {
                var probeSpace = Probe.Space;
                // Example: a tube length of 400 gives 400 / 100 / 2 = 2 before ScaleInverted maps
                // it through the space's scaling.
                var len = TubeRenderer.length /100 /2;
                return probeSpace.ScalingParam.ScaleInverted(len);
            }
        }

        public List<GameObject> ControlPointsGameObjects = new();

        public UnityEngine.Vector3[] ControlPointsStored = Array.Empty<UnityEngine.Vector3>();

        [JsonConstructor]
        private ProbeTapeMeasure()
        {
        }

        public ProbeTapeMeasure(BaseBlockArgs baseBlockArgs, MelveNexProbe probe) : base(baseBlockArgs, probe)
        {
            GameObject= Probe.GameObject;
            // Replaces the probe GameObject assigned just above. With worldPositionStays false,
            // the prefab keeps its local pose relative to the probe.
            GameObject = UnityEngine.Object.Instantiate(ProbePrefabsLoader.ProbeTapeMeasurePrefab, probe.Transform, false);
            ControlPointsGameObjects.Add(GameObject);

            // Requires the prefab to carry a TubeRenderer, or the calls below throw.
            TubeRenderer = GameObject.GetComponent<TubeRenderer>();
            var startPosition = GameObject.transform.position;

            SplineMaker = GameObject.AddComponent<SplineMaker>();
            SplineMaker.pointsPerSegment = 16;
            TubesDrawer.SetTubeRendererDataAndBakeCollider(TubeRenderer, controlPoints: null, 
                pointColors: null, 
                radius: 0.02f);
            TubeRenderer.ForceUpdate();
            TubeRenderer.MarkDynamic();
            // World-space start plus a point five units along the tape's forward axis; each
            // segment is sampled with 16 points.
            SplineMaker.anchorPoints = new[]
            {
                startPosition, startPosition + GameObject.transform.forward * 5
            };
            // Each spline update replaces the tube's points, so the rendered tube follows the
            // anchors.
            SplineMaker.onUpdated.AddListener(points => { TubeRenderer.points = points; });

        }

        public override void UnityTransformsToSerializableObject()
        {
            var localControlPoints = new UnityEngine.Vector3[ControlPointsGameObjects.Count];
            for (var i = 0; i < ControlPointsGameObjects.Count; i++)
            {
                localControlPoints[i] = ControlPointsGameObjects[i].transform.localPosition;
            }

            ControlPointsStored = localControlPoints;
        }

        /// <summary>
        /// Appends without any duplicate check. The new point is included in the next snapshot and
        /// in ControlPoints.
        /// </summary>
        public void AddControlPoint(GameObject gameObject)
        {
            ControlPointsGameObjects.Add(gameObject);
        }
    }
}
