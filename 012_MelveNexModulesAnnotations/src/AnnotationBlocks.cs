/*
 * Turns a block address into block arguments, builds the matching annotation block and can tear a
 * block down again. Callouts come from a prefab placed under the annotation. Their point and label
 * anchors are moved under the annotated object so they follow it, and AnnotationCalloutComponent
 * draws from those anchors every frame. A view gets a position, rotation and scale chain under the
 * space, plus a serialized transform that sits beside that chain, which is why Remove destroys it
 * separately.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Annotations.GameObjects;
using MelveNex.Modules.Annotations.Sketching;
using Plugins.elleLin.API;
using UnityEngine;

namespace MelveNex.Modules.Annotations
{
    internal static class AnnotationBlocksSpawning
    {
        /// <summary>
        /// Both prefabs load once, when the class is first used, and every spawned block shares
        /// them.
        /// </summary>
        private static readonly GameObject CalloutPrefab = MelveNexLoader
            .Addressable<GameObject>("Assets/MelveNex/Modules/Annotations/GameObjects/AnnotationCalloutBlock.prefab");

        internal static readonly GameObject SketchPrefab = MelveNexLoader
            .Addressable<GameObject>("Assets/MelveNex/Modules/Annotations/Sketching/GameObjects/Sketch.prefab");

        /// <summary>
        /// Reads an address shaped like type/resource: "Callout/42" gives BlockType.Callout with
        /// resource "42". The type part must parse as a BlockType, matched case-sensitively, or an
        /// error is logged and null returned. An address with no '/' throws on parts[1], and
        /// anything after a second '/' is dropped.
        /// </summary>
        public static BaseBlockArgs ParseBaseBlockArgs(string blockAddress, bool isNew)
        {
            var parts = blockAddress.Split('/');
            var blockType = parts[0];
            var resourceId = parts[1];
            if (!Enum.TryParse<BlockType>(blockType, out var blockTypeEnum))
            {
                Debug.LogError($"Block type {blockType} is not supported");
                return null;
            }

            var baseBlockArgs = new BaseBlockArgs(blockTypeEnum, resourceId, isNew);
            return baseBlockArgs;
        }

        /// <summary>
        /// Creates the block for the given type and, for callouts, views, clips and sketches, spawns its
        /// scene objects straight away. Returns null for any type without a case here.
        /// </summary>
        public static AnnotationBaseBlock SpawnBlock(BaseBlockArgs baseBlockArgs,
            MelveNexAnnotation annotation)
        {
            AnnotationBaseBlock block;
            // Sketches and clips are spawned by their own modules, while image, note, video and
            // sensor blocks are only constructed here.
            switch (baseBlockArgs.BlockType)
            {
                case BlockType.Callout:
                    block = new AnnotationCalloutBlock(baseBlockArgs, annotation);
                    SpawnCallout(block as AnnotationCalloutBlock);
                    break;
                case BlockType.Image:
                    block = new AnnotationImageBlock(baseBlockArgs, annotation);
                    break;
                case BlockType.Note:
                    block = new AnnotationNoteBlock(baseBlockArgs, annotation, "");
                    break;
                case BlockType.View:
                    block = new AnnotationViewBlock(baseBlockArgs, annotation);
                    SpawnViewBlock(block as AnnotationViewBlock);
                    break;
                case BlockType.Video:
                    block = new AnnotationVideoBlock(baseBlockArgs, annotation);
                    break;
                case BlockType.Sketch:
                    block = new AnnotationSketchBlock(baseBlockArgs, annotation);
                    SketchingModule.SpawnSketch(block as AnnotationSketchBlock);
                    break;
                case BlockType.Clip:
                    block = new AnnotationClipBlock(baseBlockArgs, annotation);
                    ClippingPrimitivesAPI.CreatePlaneForCurrentProject(block as AnnotationClipBlock);
                    break;
                case BlockType.Sensor:
                    block = new AnnotationSensorBlock(baseBlockArgs, annotation);
                    break;
                default:
                    Debug.LogError("Unexpected annotation block type");
                    return null;
            }

            return block;
        }

        public static void Remove(AnnotationBaseBlock block)
        {
            block.Annotation.RemoveBlockFromAnnotation(block);
            // A view's serialized transform is parented to the space beside the view's GameObject,
            // not under it, so destroying that GameObject below would leave it behind.
            if (block is AnnotationViewBlock view && view.SerializedTransform != null)
            {
                UnityEngine.Object.Destroy(view.SerializedTransform.gameObject);
            }

            if (block.GameObject != null)
            {
                GameObjectsUtilities.DestroyGameObjectAndAllChildren(block.GameObject);
            }
        }

        /// <summary>
        /// Builds the view's pose objects under the space: position, then rotation, then scale,
        /// each the child of the one before, and apart from them the transform whose local values
        /// are stored. Their local values are the stored pose, so the view sits in space
        /// coordinates.
        /// </summary>
        public static void SpawnViewBlock(AnnotationViewBlock view)
        {
            var spaceTransform = view.Annotation.Space.ContainerTransform;
            // For annotation 7 and resource 3 this gives ViewBlock-Annotation7-View3, and the
            // serialized object becomes ViewBlock-Annotation7-View3-Serialized.
            var name = $"ViewBlock-Annotation{view.AnnotationId}-View{view.WelveNixResourceId}";

            view.GameObject = new GameObject(name);
            // Passing false keeps each new local pose at identity, so until RebuildBlock runs the
            // whole chain sits at the space's origin.
            view.GameObject.transform.SetParent(spaceTransform, false);
            view.PositionTransform = view.GameObject.transform;
            view.RotationTransform = new GameObject("Rotation").transform;
            view.RotationTransform.SetParent(view.PositionTransform, false);
            view.ScaleTransform = new GameObject("Scale").transform;
            view.ScaleTransform.SetParent(view.RotationTransform, false);
            // The innermost node serves as the model object, so anything parented to it takes on
            // all three transforms in turn.
            view.ModelGameObject = view.ScaleTransform.gameObject;
            view.SerializedTransform = new GameObject(name + "-Serialized").transform;
            view.SerializedTransform.SetParent(spaceTransform, false);

            view.SetupCoreComponents(view.GameObject);
            view.RebuildBlock();
        }

        public static void SpawnCallout(AnnotationCalloutBlock callout)
        {
            var annotatedObject = callout.Annotation.AnnotatedContent.GameObject.transform;
            var position = annotatedObject.position;
            var offset = new Vector3(0.01f, 0, 0); // AnnotationsModule.NewCalloutOffset
            callout.GameObject = UnityEngine.Object.Instantiate(CalloutPrefab, callout.Annotation.Transform);
            
            // The interactables find this block and the annotation through their ancestors.
            callout.SetupCoreComponents(callout.GameObject);
            // Interactable data is matched by the name of the object it sits on, and other names
            // are ignored. GetComponentsInChildren without includeInactive skips inactive
            // children.
            foreach (var gpInteractableData in 
                     callout.GameObject.GetComponentsInChildren<MelveNexWorldInteractableData>())
            {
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

            // The root takes the annotated object's world position with no rotation before the
            // anchors are read and reparented, so their world poses come from this placement.
            callout.GameObject.transform.SetPositionAndRotation(position, Quaternion.identity);
            // Enumerating a Transform visits only its direct children, so the four named anchors
            // must be immediate children of the prefab root. A missing name leaves its field
            // unassigned by this loop.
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
            // SetParent with no second argument keeps world poses, so the anchors stay where the
            // prefab put them but from now on follow the annotated object instead of the callout.
            pointObject.transform.SetParent(annotatedObject);
            labelObject.transform.SetParent(annotatedObject);
            callout.PointLocalTransform = pointObject.transform;
            callout.LabelLocalTransform = labelObject.transform;

            // A stored pose, when present, takes precedence over the default offset.
            if (callout.LabelLocalTransformStore != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(labelObject.transform,
                    callout.LabelLocalTransformStore);
            }
            else
            {
                // The offset is applied in world space here. For an object at (1,0,0) the
                // label goes to world (1.01,0.07,0): 0.07 above the point.
                var labelOffset = position + offset + new Vector3(0, .07f, 0);
                labelObject.transform.position = labelOffset;
            }

            if (callout.PointLocalTransformStore != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(pointObject.transform,
                    callout.PointLocalTransformStore);
            }
            else
            {
                // With the object at (1,0,0), the point lands at world (1.01,0,0), which is 0.07
                // below the label.
                var pointOffset = position + offset;
                pointObject.transform.position = pointOffset;
            }

            // The component copies these anchor poses onto the visible point and label each frame,
            // and its Update does nothing until Callout is set.
            var calloutComponent = callout.GameObject.GetComponent<AnnotationCalloutComponent>();
            calloutComponent.Callout = callout;
            calloutComponent.labelPos = callout.LabelPosition;
            calloutComponent.pointPos = callout.PointPosition;
        }
    }
}
