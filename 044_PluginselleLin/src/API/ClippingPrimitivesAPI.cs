/*
 * A static facade over ClippingPrimitivesInterface. It creates, shows, enables and deletes
 * clipping planes, either for annotation clip blocks or around a topography mesh. It keeps at most
 * one topography clipper in a static field and destroys the previous one before spawning a new
 * one.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.Space;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using Microsoft.MixedReality.Toolkit.Utilities;
using Plugins.elleLin.Modules.ClippingPrimitives;
using UnityEngine;

namespace Plugins.elleLin.API {
    public static class ClippingPrimitivesAPI {
        /// <summary>
        /// The clipper spawned by AddClippingPlaneToMesh, or null when there is none.
        /// </summary>
        static GameObject _clippingTopography;

        [Obsolete]
        public static MelveNexClippingPrimitive CreatePlaneForCurrentProject(MelveNexSpace userSpace) {
            // The primitive belongs to the last selected space, not to userSpace; userSpace only
            // supplies the parent transform of the spawned GameObject.
            MelveNexSpace spaceOnWhichATopographyIsBeingClipped = GlobalSelector.LastSelectedSpace;

            MelveNexClippingPrimitive melveNexClippingPrimitive = new MelveNexClippingPrimitive(
                "clippingPrimitive" + new System.Random().Next(0, 100000), spaceOnWhichATopographyIsBeingClipped);

            // The plane is placed at that space's midpoint, with no rotation and a uniform local
            // scale of 0.1.
            ClippingPrimitivesInterface.SpawnClippingPlane(melveNexClippingPrimitive, userSpace,
                spaceOnWhichATopographyIsBeingClipped.MidPoint, Quaternion.identity, Vector3.one * 0.1f);

            return melveNexClippingPrimitive;
        }

        public static void OnSelectClippingPlane(AnnotationClipBlock clipBlock) {
            clipBlock.IsVisible = true;
        }

        public static void CreatePlaneForCurrentProject(AnnotationClipBlock clipBlock) {
            ClippingPrimitivesInterface.SpawnClippingPlane(clipBlock, ClippingPrimitive.Side.Outside);
        }

        public static void DeletePlaneForCurrentProject(MelveNexClippingPrimitive content) {
            // The content is removed from whichever space is selected now, so the selection must
            // still be the space that holds it.
            GlobalSelector.LastSelectedSpace.Contents.Remove(content);
            UnityEngine.Object.Destroy(content.GameObject);
        }

        public static void SetClippingEnabled(AnnotationClipBlock block, bool enabled) {
            ClippingPrimitivesInterface.SetClippingPrimitiveEnabled(block, enabled);
        }

        public static void SetClippingVisible(AnnotationClipBlock block, bool enabled) {
            ClippingPrimitivesInterface.SetRenderComponentsEnabled(block, enabled);
        }

        public static void AddClippingPlaneToMesh(MelveNexStaticMeshData topography, MelveNexSpace melveNexSpace) {
            // The earlier topography clipper is destroyed first, so clippers are replaced rather
            // than stacked.
            if (_clippingTopography != null) DestroyClippingTopology();
            _clippingTopography = ClippingPrimitivesInterface.SpawnClippingPlane(topography, melveNexSpace);
        }

        public static void DestroyClippingTopology() {
            // Object.Destroy takes effect after the current frame, but the field is cleared at
            // once so that later calls see no clipper.
            UnityEngine.Object.Destroy(_clippingTopography);
            _clippingTopography = null;
        }
    }
}
