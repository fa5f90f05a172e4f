/*
 * Gives other modules one entry point to annotations: creating, spawning and removing them,
 * reordering, spawning and removing blocks, finding contents and view blocks, capturing views and
 * driving the image zoom explorer. Most members forward to AnnotationSpawning,
 * AnnotationBlocksSpawning, AnnotationBlocksActions or ImagesInterface. MoveBlock,
 * FindContentFromId and FindView work directly on a space's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Modules.Annotations.Images;
using UnityEngine;

namespace MelveNex.Modules.Annotations
{
    
    public static class AnnotationsInterface
    {
        // Annotations
        
        public static MelveNexAnnotation NewAnnotation(MelveNexContentBase annotatedContent, string dataId, string name, bool newContent = false)
        {
            // A null name becomes an empty string, and the annotation is spawned at once, so the
            // caller gets it back already in the scene.
            var annotation = new MelveNexAnnotation(annotatedContent, dataId, name ?? "", newContent);
            AnnotationSpawning.Spawn(annotation);
            return annotation;
        }

        public static void SpawnAnnotation(MelveNexAnnotation annotation)
            => AnnotationSpawning.Spawn(annotation);

        public static void RemoveAnnotation(MelveNexAnnotation annotation)
            => AnnotationSpawning.Remove(annotation);
        
        // Blocks 
        
        public static void MoveBlock(AnnotationBaseBlock block, bool up = true)
        {
            // Swaps places with the neighbour by shifting both Order values: moving up uses -1, so
            // a block at Order 2 takes Order 1 and the block at index 1 takes Order 2. The
            // neighbour is found by using Order as an index into Blocks, so Order must match the
            // block's index and a block must exist at Order + dir.
            var dir = -1;
            if (!up) dir = 1;
            
            var otherBlock = block.Annotation.Blocks[block.Order + dir];
            otherBlock.Order -= dir; 
            block.Order += dir;
        }

        public static void FindContentFromId(MelveNexSpace space, AnnotationMeta annotationMeta, out bool contentFound, out MelveNexContentBase content)
        {
            // An AttachedContentId longer than 12 characters is not looked up; the space id is
            // used as the key instead, and contentFound is false when the key is not among the
            // space's contents.
            var contentId = annotationMeta.AttachedContentId.Length > 12 ? annotationMeta.SpaceId : annotationMeta.AttachedContentId;
            contentFound = space.Contents.Dictionary.TryGetValue(contentId, out content);
        }
        
        public static BaseBlockArgs ParseBaseBlockArgs(string blockAddress, bool isNew)
            => AnnotationBlocksSpawning.ParseBaseBlockArgs(blockAddress, isNew);

        public static AnnotationViewBlock FindView(MelveNexSpace space, string viewBlockId)
        {
            // The space's own linked annotation is searched before those of its contents, so it
            // wins if two view blocks share the id; null is returned when no view block matches.
            var annotations = new List<MelveNexAnnotation>();
            if (space.LinkedAnnotation != null) annotations.Add(space.LinkedAnnotation);
            
            annotations.AddRange(space
                .Contents.Dictionary.Values
                .Where(content => content.LinkedAnnotation is not null)
                .Select(content =>  content.LinkedAnnotation));
            
            return annotations
                .SelectMany(annotation=>annotation.Blocks, (annotation, block) =>  new {annotation, block})
                .Where( i => i.block.BlockType == BlockType.View)
                .Where(i => i.block.WelveNixResourceId == viewBlockId)
                .Select( i => (AnnotationViewBlock)i.block)
                .FirstOrDefault();
        }
        
        public static AnnotationBaseBlock SpawnBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation melveNexAnnotation)
            =>AnnotationBlocksSpawning.SpawnBlock(baseBlockArgs, melveNexAnnotation);
        
        public static void RemoveBlock(AnnotationBaseBlock block)
            => AnnotationBlocksSpawning.Remove(block);

        // Actions
        
        public static void CaptureView(Transform cameraTransform, AnnotationViewBlock view)
            => AnnotationBlocksActions.Capture(cameraTransform, view);

        public static void OpenImageZoomExplorer(Texture2D imageTexture)
            => ImagesInterface.OpenImageZoomExplorer(imageTexture);

        public static void CloseImageZoomExplorer()
            => ImagesInterface.CloseImageZoomExplorer();
        
        public static void RegisterActionOnImageViewExplorerClose(Action action)
            => ImagesInterface.RegisterActionOnImageViewExplorerClose(action);
    }
}
