using System;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Probes.GameObjects;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MelveNex.Modules.Probes
{
    /// <summary>
    /// Probes: markers placed on a static mesh, well or volume that carry blocks (sensor,
    /// orientation, GPS, tape measure). A probe's object hangs under its probed content, so it
    /// moves with it, and snaps to the content's vertices when dragged.
    /// </summary>
    public static class ProbesInterface
    {
        /// <summary>
        /// True when the content can NOT carry a probe (null, or not a static mesh, well, volume
        /// or space: a tablet anchor is a probe on the space); callers stop on true.
        /// </summary>
        public static bool CheckIfProbedContentIsValidType(MelveNexContentBase probedContent)
        {
            bool valid = probedContent is MelveNexStaticMeshData || probedContent is MelveNexWell ||
                         probedContent is MelveNexVolume || probedContent is MelveNexSpace;
            if (!valid)
            {
                Debug.LogWarning($"A probe cannot be placed on {probedContent?.GetType().Name ?? "nothing"}.");
            }

            return !valid;
        }

        /// <summary>
        /// Builds the probe, spawns its object under the probed content and adds it to the
        /// space's id table (the space's content lists hold no probes; Probes.RemoveProbe reads
        /// them from that table).
        /// </summary>
        public static MelveNexProbe NewProbe(MelveNexContentBase probedContent, string dataId, string title, bool isNew)
        {
            var probe = new MelveNexProbe(probedContent, dataId, title, isNew);

            GameObject gameObject = Object.Instantiate(ProbePrefabsLoader.ProbePrefab, probedContent.Transform, false);
            gameObject.name = title;
            probe.SetupCoreComponents(gameObject);

            probe.ChildrenGameObjects.sensor = FindChild(gameObject, "Sensor");
            probe.ChildrenGameObjects.orientation = FindChild(gameObject, "Orientation");
            probe.ChildrenGameObjects.outerSphere = FindChild(gameObject, "OuterSphere");
            probe.ChildrenGameObjects.innerSphere = FindChild(gameObject, "InnerSphere");
            probe.ChildrenGameObjects.mobileAvatar = FindChild(gameObject, "MobileAvatar");

            var snapper = gameObject.TryGetComponent(out SnapperComponent found) ? found : gameObject.AddComponent<SnapperComponent>();
            snapper.Probe = probe;

            probedContent.Space?.Contents.Dictionary.TryAdd(probe.MelveNexContentId, probe);
            return probe;
        }

        public static void SetIsSnapping(MelveNexProbe probe, bool isSnapping)
        {
            if (probe.GameObject == null) return;

            var snapper = probe.GameObject.TryGetComponent(out SnapperComponent found) ? found : probe.GameObject.AddComponent<SnapperComponent>();
            snapper.Probe = probe;
            snapper.IsSnapping = isSnapping;
        }

        /// <summary>
        /// Takes the probe (with its blocks and objects) out of its space.
        /// </summary>
        public static void RemoveProbe(MelveNexProbe probe)
        {
            probe.Space?.Contents.Dictionary.Remove(probe.MelveNexContentId);
            probe.HasBeenRemoved = true;
            probe.Dispose();
        }

        /// <summary>
        /// Parses a block address "{BlockType}/{id}", e.g. "ProbeGps/123"; null for an unknown
        /// type.
        /// </summary>
        public static BaseBlockArgs ParseBaseBlockArgs(string blockAddress, bool isNew)
        {
            string[] parts = blockAddress.Split('/');
            if (parts.Length < 2 || !Enum.TryParse(parts[0], out BlockType blockType))
            {
                Debug.LogError($"Probe block address {blockAddress} is not supported");
                return null;
            }

            return new BaseBlockArgs(blockType, parts[1], isNew);
        }

        /// <summary>
        /// A control point at the given position in the probe's space, appended to the tape.
        /// </summary>
        public static void AddNewControlPointToTapeMeasure(ProbeTapeMeasure tapeMeasure, Vector3 localPosition)
        {
            var controlPoint = new GameObject($"ControlPoint{tapeMeasure.ControlPointsGameObjects.Count}");
            controlPoint.transform.SetParent(tapeMeasure.Probe.Transform, false);
            controlPoint.transform.localPosition = localPosition;
            tapeMeasure.AddControlPoint(controlPoint);
        }

        /// <summary>
        /// The tape's spline runs through its control points' world positions.
        /// </summary>
        public static void UpdateSpline(ProbeTapeMeasure tapeMeasure)
        {
            if (tapeMeasure.SplineMaker == null) return;

            tapeMeasure.SplineMaker.anchorPoints = tapeMeasure.ControlPointsGameObjects
                .Where(point => point != null)
                .Select(point => point.transform.position)
                .ToArray();
        }

        /// <summary>
        /// After a gizmo drag: the selected probe snaps onto its content, and the tapes of the
        /// selected probe (or the selected tape) follow their control points and store them.
        /// </summary>
        public static void ActionOnDragProbeEnds()
        {
            if (GlobalSelector.SelectedBlock is ProbeTapeMeasure selectedTape)
            {
                UpdateSpline(selectedTape);
                selectedTape.UnityTransformsToSerializableObject();
                return;
            }

            if (GlobalSelector.SelectedContent is not MelveNexProbe probe || probe.GameObject == null) return;

            probe.GameObject.GetComponent<SnapperComponent>()?.SnapToProbedContent();
            foreach (ProbeTapeMeasure tapeMeasure in probe.Blocks.OfType<ProbeTapeMeasure>())
            {
                UpdateSpline(tapeMeasure);
                tapeMeasure.UnityTransformsToSerializableObject();
            }
        }

        private static GameObject FindChild(GameObject gameObject, string name)
        {
            Transform child = gameObject.transform.Find(name);
            return child != null ? child.gameObject : null;
        }
    }
}
