/*
 * Spawns clipping planes from one addressable prefab and registers the static-mesh renderers they
 * cut. There are three spawn paths. The first places a MelveNexClippingPrimitive at a given local
 * pose. The second builds the plane for an annotation clip block from its stored transform. The
 * third attaches a plane at the bottom centre of a topography mesh so that it cuts the other
 * meshes in that space. The remaining methods toggle either the clipping component or the plane's
 * own renderer and collider.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.Space;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.PrimalRoutines;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Plugins.elleLin.Modules.ClippingPrimitives {
    public static class ClippingPrimitivesInterface {
        static readonly GameObject ClippingPlanePrefab;

        static ClippingPrimitivesInterface() {
            // Loaded once in the static constructor, so every plane is an instance of the same
            // prefab.
            ClippingPlanePrefab = MelveNexLoader.Addressable<GameObject>("Assets/MelveNex/Modules/ClippingPrimitives/ClippingPlane.prefab");
        }

        [Obsolete]
        public static GameObject SpawnClippingPlane(
            MelveNexClippingPrimitive melveNexClippingPrimitive,
            MelveNexSpace spaceWhereClippingPlaneIsSpawned,
            Vector3 localPosition,
            Quaternion localRotation,
            Vector3 localScale,
            ClippingPrimitive.Side side = ClippingPrimitive.Side.Inside
        ) {
            // The primitive is registered in its own space's contents, while the object is
            // parented under spaceWhereClippingPlaneIsSpawned, which can be a different space.
            melveNexClippingPrimitive.Space.Contents.Add(melveNexClippingPrimitive);

            GameObject clipper = UnityEngine.Object.Instantiate(
                ClippingPlanePrefab,
                spaceWhereClippingPlaneIsSpawned.GameObject.transform
            );

            melveNexClippingPrimitive.SetupCoreComponents(clipper);
            clipper.transform.localPosition = localPosition;
            clipper.transform.localRotation = localRotation;
            clipper.transform.localScale = localScale;
            clipper.GetComponent<ClippingPlane>().ClippingSide = side;
            AddRenderersOfStaticMeshes(clipper, melveNexClippingPrimitive.Space.Contents.StaticMeshes);

            return clipper;
        }

        public static void SpawnClippingPlane(
            AnnotationClipBlock clipBlock,
            ClippingPrimitive.Side side = ClippingPrimitive.Side.Inside
        ) {
            // TransformStore is read as ten floats: position x, y, z, then the rotation quaternion
            // as x, y, z, w, then scale x, y, z. An array shorter than ten throws
            // IndexOutOfRangeException.
            float[] t = clipBlock.TransformStore;
            Vector3 newTransformPosition = new Vector3(t[0], t[1], t[2]);
            Quaternion newTransformRotation = new Quaternion(t[3], t[4], t[5], t[6]);
            Vector3 newTransformScale = new Vector3(t[7], t[8], t[9]);

            MelveNexSpace space = clipBlock.Space;

            clipBlock.GameObject = clipBlock.SpawnClippingGameObject(ClippingPlanePrefab, space);

            // get the clipping primitive for if it needs to be enabled/disabled
            clipBlock.MixedRealityClippingPrimitive = clipBlock.GameObject.GetComponent<ClippingPrimitive>();

            // Only a new block gets a computed pose here; an existing block keeps the pose that
            // SpawnClippingGameObject gave it.
            if (clipBlock.IsNew) {
                Vector3 translate = ModifierBase.TranslateAndScale(
                    space.Bounds.center,
                    space.ScalingParam.Shift,
                    space.ScalingParam.Scale
                );
                Transform t2 = clipBlock.GameObject.transform;
                {
                    // The plane is first sized to the space's scaled bounds in world terms and
                    // then cut to a tenth. For example, bounds of 20 x 4 x 20 at scale 0.5 give 10
                    // x 2 x 10, and then 1 x 0.2 x 1.
                    Vector3 newScale = space.ScalingParam.Scale * space.Bounds.size;
                    GameObjectsUtilities.SetLocalScaleFromGlobal(ref t2, in newScale);
                    t2.localPosition = newTransformPosition + translate;
                    t2.localRotation = newTransformRotation;
                    t2.localScale *= 0.1f;
                    clipBlock.IsEnabled = true;
                }
            }

            clipBlock.GameObject.GetComponent<ClippingPlane>().ClippingSide = side;

            RefreshClippedRenderers(clipBlock);
        }

        /// <summary>
        /// Adds the renderer of each static mesh in the block's space to the block's clipper, so
        /// the block must already have a GameObject with a ClippingPrimitive.
        /// </summary>
        internal static void RefreshClippedRenderers(AnnotationClipBlock clipBlock) {
            MelveNexSpaceContents contents = clipBlock.Space.Contents;
            AddRenderersOfStaticMeshes(clipBlock.GameObject, contents.StaticMeshes);
        }

        public static GameObject SpawnClippingPlane(MelveNexStaticMeshData topography, MelveNexSpace melveNexSpace) {
            GameObject go = topography.GameObject;
            // The plane goes at the centre of the mesh bounds, lowered to the minimum y. These are
            // mesh-local values, which stay local because the clipper is re-parented with
            // worldPositionStays false.
            Vector3 min = go.GetComponent<MeshFilter>().mesh.bounds.center;
            min.y = go.GetComponent<MeshFilter>().mesh.bounds.min.y;

            // A copy of the space's static meshes without the topography itself; the space's own
            // list is left unchanged.
            List<MelveNexStaticMeshData> clippedMeshes = new List<MelveNexStaticMeshData>(topography.Space.Contents.StaticMeshes);
            clippedMeshes.Remove(topography);

            var clipper = SpawnClippingPlane(
                new MelveNexClippingPrimitive("clippingPrimitive" + new System.Random().Next(0, 100000).ToString(),
                    topography.Space), melveNexSpace, min, default(Quaternion), default(Vector3),
                ClippingPrimitive.Side.Outside);
            clipper.transform.SetParent(go.transform, false);

            // The inner spawn already added every mesh in the space, the topography included; its
            // renderer is removed last so the mesh carrying the plane is not cut by it.
            AddRenderersOfStaticMeshes(clipper, clippedMeshes);
            clipper.GetComponent<ClippingPrimitive>().RemoveRenderer(go.GetComponent<Renderer>());

            return clipper;
        }

        static void AddRenderersOfStaticMeshes(GameObject clipper,
            List<MelveNexStaticMeshData> staticMeshes) {
            ClippingPrimitive clippingPlane = clipper.GetComponent<ClippingPrimitive>();
            foreach (MelveNexStaticMeshData mesh in staticMeshes) {
                Renderer meshRenderer = mesh.GameObject.GetComponent<Renderer>();
                clippingPlane.AddRenderer(meshRenderer);
            }
        }

        public static void SetClippingPrimitiveEnabled(AnnotationClipBlock block, bool enabled) {
            block.MixedRealityClippingPrimitive.enabled = enabled;

            if (!enabled) return;
            // Only enabling sets IsDirty to flag a refresh; disabling just turns the component
            // off.
            block.MixedRealityClippingPrimitive.IsDirty = true;
        }

        public static void SetRenderComponentsEnabled(AnnotationClipBlock block, bool enabled) {
            // Hides the plane's visual and its collider together; clipping itself is controlled by
            // SetClippingPrimitiveEnabled.
            block.GameObject.GetComponent<Renderer>().enabled = enabled;
            block.GameObject.GetComponent<MeshCollider>().enabled = enabled;
        }
    }
}
