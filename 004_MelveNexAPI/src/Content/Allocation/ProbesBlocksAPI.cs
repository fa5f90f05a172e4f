using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Helpers;
using MelveNex.Modules.Probes;
using MelveNex.Modules.RuntimeLevelDesign;
using UnityEngine;

namespace MelveNex.API.Content.Allocation
{
    /// <summary>
    /// Blocks are the result of <see cref="Probes"/> executing unities. The blocks store
    /// the <see cref="Probes"/> state, send and recieve message to server or other probe block,
    /// and temporarily hold data in meomery, for later writing in files. Blocks must then be
    /// saved in a secondary block (in a dataset block or in a probe), that will wrap the data
    /// and create meta data about block using it.
    ///
    /// If the scenarios were new data are available is that the application will need to save
    /// the new data in server, it will add this very block adress such that it becomes discoverable
    /// to the rest of application.
    ///
    /// </summary>
    [Obsolete]
    public static class ProbesBlocksAPI
    {
        /// <summary>
        /// Add a new block attached to the provided probe.
        ///
        /// If calling this function from the outside, consider using
        /// <see cref="ProbesInterface.ParseBaseBlockArgs"/> to parse the block adresses.
        /// </summary>
        public static ProbeBaseBlock AddBlock(MelveNexProbe args, string blockAddress, bool isNew=false)
        {
            var baseBlockArgs = ProbesInterface.ParseBaseBlockArgs(blockAddress, isNew);
            // Blocks parsed from an address always sync with the server, whatever the caller
            // passes.
            return AddBlock(baseBlockArgs, args, true);
        }

        public static ProbeBaseBlock AddBlock(BaseBlockArgs baseBlockArgs, MelveNexProbe probe, bool syncWithServer=false)
        {
            // This always returns null and builds no block, so blocks added through this class
            // never exist.
            ProbeBaseBlock block = null;
            return block;
        }

        public static void RemoveBlock(ProbeBaseBlock block, bool syncWithServer=false)
        {
           
        }

        /// <summary>
        /// Sensor blocks only show the sensor object and return null; every other known type gets a
        /// new block object.
        /// </summary>
        private static ProbeBaseBlock InstantiateNewBlock(BaseBlockArgs baseBlockArgs, MelveNexProbe probe)
        {
            ProbeBaseBlock datasetBlock = null;
            switch (baseBlockArgs.BlockType)
            {
                case BlockType.ProbeSensor:
                    probe.ChildrenGameObjects.sensor.SetActive(true);
                    break;
                case BlockType.ProbeOrientation:
                    probe.ChildrenGameObjects.orientation.SetActive(true);
                    datasetBlock = new ProbeOrientation(baseBlockArgs, probe);
                    break;
                case BlockType.ProbeGps:
                    datasetBlock = new ProbeGps(baseBlockArgs, probe);
                    break;
                case BlockType.ProbeTapeMeasure:
                    datasetBlock = new ProbeTapeMeasure(baseBlockArgs, probe);
                    break;
                default:
                    // A block type not listed here throws rather than returning an empty block.
                    throw new ArgumentOutOfRangeException(nameof(baseBlockArgs), baseBlockArgs, null);
            }
            // Called once per new block, so each one registers another post-drag action with the
            // level design module.
            RegisterGizmoActions();
            return datasetBlock;
        }
        
        [Obsolete]
        static async void LoadBlockFromServer(ProbeBaseBlock block)
        {
            switch (block)
            {
                // Orientation and GPS blocks need no extra loading step.
                case ProbeOrientation orientationBlock:
                    break;
                case ProbeTapeMeasure tapeMeasureBlock:
                    // Stored control points are added one at a time and the spline is rebuilt once
                    // at the end.
                    foreach (Vector3 point in tapeMeasureBlock.ControlPointsStored)
                    {
                        ProbesInterface.AddNewControlPointToTapeMeasure(tapeMeasureBlock, point);
                    }
                    ProbesInterface.UpdateSpline(tapeMeasureBlock);
                    break;
                case ProbeGps gpsBlock:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(block));
            }
        }

        private static void RegisterGizmoActions()
        {
            // XR has no gizmo, so no drag-end action is registered there.
            if (AppConfig.Platform == Platform.XR)
            {
                Debug.LogWarning("Probe gizmo actions are not implemented in XR");
                return;
            }
            
            RuntimeLevelDesignModule.RegisterActionOnGizmoPostDragEndEvent(() => ProbesInterface.ActionOnDragProbeEnds());
        }
        
        public static void Snap()
        {
            var probeTransform = GlobalSelector.LastSelectedProbe;
            // The cast throws if the last selected probe is attached to content that is not a
            // static mesh.
            var geologicalMesh= (MelveNexStaticMeshData)GlobalSelector.LastSelectedProbe.ProbedContent;
            SnapperHelper.FindClosestDataPoint(probeTransform.GameObject,geologicalMesh);
        }
    }
}
