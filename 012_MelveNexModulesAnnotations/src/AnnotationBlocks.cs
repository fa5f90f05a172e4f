using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Annotations.GameObjects;
using MelveNex.Modules.Annotations.Sketching;
using UnityEngine;

namespace MelveNex.Modules.Annotations
{
    internal static class AnnotationBlocks
    {
        private static readonly GameObject CalloutPrefab = MelveNexLoader
            .Addressable<GameObject>("Assets/MelveNex/Modules/Annotations/GameObjects/AnnotationCalloutBlock.prefab");

        /// <summary>
        /// Parses an address of the form "blockType/resourceId", where the type part must match a
        /// BlockType member name exactly. Returns null and logs when the type is unknown.
        /// </summary>
        public static MelveNexContent.BaseBlockArgs ParseBaseBlockArgs(string blockAddress, bool isNew)
        {
            // A string with no '/' yields a single part, so parts[1] throws
            // IndexOutOfRangeException. Any segments after the second are ignored.
            var parts = blockAddress.Split('/');
            var blockType = parts[0];
            var resourceId = parts[1];
            if (!Enum.TryParse<MelveNexContent.BlockType>(blockType, out var blockTypeEnum))
            {
                Debug.LogError($"Block type {blockType} is not supported");
                return null;
            }

            var baseBlockArgs = new MelveNexContent.BaseBlockArgs(blockTypeEnum, resourceId, isNew);
            return baseBlockArgs;
        }

        /// <summary>
        /// Creates the block for the given type and, for callouts, views and sketches, spawns its
        /// scene objects straight away. Returns null for any type without a case here.
        /// </summary>
        public static MelveNexContent.Annotations.AnnotationBaseBlock AddNewBlock(MelveNexContent.BaseBlockArgs baseBlockArgs,
            MelveNexContent.MelveNexAnnotation annotation)
        {
            AnnotationBaseBlock block;
            switch (baseBlockArgs.BlockType)
            {
                case MelveNexContent.BlockType.callout:
                    block = new MelveNexContent.Annotations.AnnotationCalloutBlock(baseBlockArgs, annotation, true);
                    // The callout is built with its flag argument set to true before spawning, so
                    // the spawn step sees a fully constructed block.
                    SpawnCallout(block as MelveNexContent.Annotations.AnnotationCalloutBlock);
                    break;
                case MelveNexContent.BlockType.image:
                    block = new MelveNexContent.Annotations.AnnotationImageBlock(baseBlockArgs, annotation, "");
                    break;
                case MelveNexContent.BlockType.note:
                    block = new MelveNexContent.Annotations.AnnotationNoteBlock(baseBlockArgs, annotation, "");
                    break;
                case MelveNexContent.BlockType.view:
                    block = new MelveNexContent.Annotations.AnnotationViewBlock(baseBlockArgs, annotation);
                    SpawnViewBlock(block as MelveNexContent.Annotations.AnnotationViewBlock);
                    break;
                case MelveNexContent.BlockType.video:
                    block = new MelveNexContent.Annotations.AnnotationVideoBlock(baseBlockArgs, annotation, "");
                    break;
                case MelveNexContent.BlockType.sketch:
                    block = new MelveNexContent.Annotations.AnnotationSketchBlock(baseBlockArgs, annotation, "");
                    SketchingModule.SpawnSketch(block as MelveNexContent.Annotations.AnnotationSketchBlock);
                    break;
                default:
                    Debug.LogError("Unexpected annotation block type");
                    return null;
            }

            return block;
        }

        /// <summary>
        /// Detaches the block from its annotation first, then destroys its scene objects. The
        /// view's camera proxy lives under the space rather than under the block's GameObject, so
        /// it has to be destroyed separately.
        /// </summary>
        public static void Remove(AnnotationBaseBlock block)
        {
            block.Annotation.RemoveBlockFromAnnotation(block);
            if (block is AnnotationViewBlock view)
            {
                UnityEngine.Object.Destroy(view.CameraGameObjectAsProjectChild);
            }

            if (block.GameObject != null)
            {
                GameObjectsUtilities.DestroyGameObjectAndAllChildren(block.GameObject);
            }
        }

        public static void SpawnViewBlock(AnnotationViewBlock view)
        {
            // The proxy name carries both the annotation id and the resource id, which keeps
            // proxies from different views apart in the hierarchy.
            view.CameraGameObjectAsProjectChild = new GameObject(
                $"ViewCameraProxy-Annotation{view.AnnotationId}-View{view.WelveNixResourceId}");
            // The proxy is parented to the space before RebuildBlock runs, so the rebuild works in
            // space coordinates.
            view.CameraGameObjectAsProjectChild.transform.SetParent(view.Annotation.Space.GameObject.transform);
            view.RebuildBlock();
        }

        /// <summary>
        /// Instantiates the callout prefab under the annotation and wires up its named children.
        /// The anchors are then moved under the annotated object so the point and label follow it.
        /// </summary>
        public static void SpawnCallout(AnnotationCalloutBlock callout)
        {
            var annotatedObject = callout.Annotation.AnnotatedContent.GameObject.transform;
            var position = annotatedObject.position;
            // This has the same value as AnnotationsModule.NewCalloutOffset but is a separate
            // copy, so changing that field does not affect this one.
            var offset = new Vector3(0.01f, 0, 0); // AnnotationsModule.NewCalloutOffset
            callout.GameObject = UnityEngine.Object.Instantiate(CalloutPrefab, callout.Annotation.Transform);
            
            // add references to this block in their GP interactable data component
            foreach (var gpInteractableData in 
                     callout.GameObject.GetComponentsInChildren<MelveNexWorldInteractableData>())
            {
                gpInteractableData.contentToSelect = callout.Annotation.GameObject.GetComponent<MelveNexContent.MelveNexContentComponent>();
                // Child names "Label" and "Point" must match the prefab. Any other name is left
                // unassigned without a warning.
                switch (gpInteractableData.gameObject.name)
                {
                    case "Label":
                        callout.LabelWorldInteractable = gpInteractableData;
                        break;
                    case "Point":
                        callout.PointWorldInteractable = gpInteractableData;
                        break;
                }
            }

            callout.GameObject.transform.SetPositionAndRotation(position, Quaternion.identity);
            // Iterating a Transform enumerates only its direct children, so the anchors must sit
            // at the prefab's top level.
            foreach (var anchorCube in callout.GameObject.transform)
            {
                switch (((Transform) anchorCube).gameObject.name)
                {
                    case "PointPosition": callout.PointPosition = ((Transform) anchorCube).gameObject; break;
                    case "LabelPosition": callout.LabelPosition = ((Transform) anchorCube).gameObject; break;
                    case "Point": callout.Point = ((Transform) anchorCube).gameObject; break;
                    case "Label": callout.Label = ((Transform) anchorCube).gameObject; break;
                }
            }

            var labelObject = callout.LabelPosition;
            var pointObject = callout.PointPosition;
            // Reparenting happens before the local positions are set, so those positions are
            // relative to the annotated object rather than the callout.
            pointObject.transform.SetParent(annotatedObject);
            labelObject.transform.SetParent(annotatedObject);
            callout.PointLocalTransform = pointObject.transform;
            callout.LabelLocalTransform = labelObject.transform;

            // A stored transform, when present, replaces the default offset. Label and point are
            // restored independently of each other.
            if (callout.LabelLocalTransformStore != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(labelObject.transform,
                    callout.LabelLocalTransformStore);
            }
            else
            {
                // The world position is used as a local offset here. For an object at (1,0,0) the
                // label goes to local (1.01,0.07,0): 0.07 above the point.
                var labelOffset = position + offset + new Vector3(0, .07f, 0);
                labelObject.transform.localPosition = labelOffset;
            }

            if (callout.PointLocalTransformStore != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(pointObject.transform,
                    callout.PointLocalTransformStore);
            }
            else
            {
                var pointOffset = position + offset;
                pointObject.transform.localPosition = pointOffset;
            }

            var calloutComponent = callout.GameObject.GetComponent<AnnotationCalloutComponent>();
            calloutComponent.Callout = callout;
            calloutComponent.labelPos = callout.LabelPosition;
            calloutComponent.pointPos = callout.PointPosition;
        }
    }
}
