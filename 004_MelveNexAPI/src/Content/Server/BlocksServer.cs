using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;

namespace MelveNex.API.Content.Server
{
    public static class BlocksServer
    {
        public static Task PushAnnotationToServerAndAllClients(MelveNexAnnotation annotation)
        {
            // A null annotation completes at once and pushes nothing.
            if (annotation == null) 
                return Task.CompletedTask;
            
            return PushBlockClassToServer(annotation.Blocks);
        }

        /// <summary>
        /// After a point or label of a callout has been moved, stores the callout's transforms,
        /// which queues its update and pushes it. Looks in the selected block's annotation and in
        /// the selected content's annotation; anything that is not part of a callout is ignored.
        /// </summary>
        public static void UpdateManipulatedCallout(GameObject manipulatedObject)
        {
            if (manipulatedObject == null)
                return;

            var annotations = new[]
            {
                (GlobalSelector.SelectedBlock as AnnotationBaseBlock)?.Annotation,
                GlobalSelector.SelectedContent as MelveNexAnnotation,
                GlobalSelector.SelectedContent?.LinkedAnnotation
            };

            AnnotationCalloutBlock callout = annotations
                .Where(annotation => annotation != null)
                .SelectMany(annotation => annotation.Blocks.OfType<AnnotationCalloutBlock>())
                .FirstOrDefault(block => IsPartOfCallout(block, manipulatedObject));

            callout?.UnityTransformsToSerializableObject();
        }

        private static bool IsPartOfCallout(AnnotationCalloutBlock callout, GameObject gameObject) =>
            gameObject == callout.Point || gameObject == callout.Label ||
            gameObject == callout.PointPosition || gameObject == callout.LabelPosition ||
            (callout.PointWorldInteractable != null && gameObject == callout.PointWorldInteractable.manipulatorTarget) ||
            (callout.LabelWorldInteractable != null && gameObject == callout.LabelWorldInteractable.manipulatorTarget);

        static async Task PushBlockClassToServer(IEnumerable<BaseBlock> listOfBlocks)
        {
            List<Task> pushingTasks = new List<Task>();
            var blocksList = listOfBlocks.ToList();
            foreach (var block in blocksList)
            {
                if (block.IsDirty) // this needs to stay here, otherwise there could be the risk of infinite loops
                {
                    // The flag is cleared before the push. A block that becomes dirty again during
                    // the push goes out on the next call.
                    block.IsDirty = false; // The assumption is that the task is going to be executed soon. 
                    // Sketch polylines are awaited one block at a time. Block pushes run together
                    // and are all awaited at the end.
                    if (block is AnnotationSketchBlock sketchBlock)
                        await Sketching.PushPolylines(sketchBlock);

                    // Any other block type throws here, after its dirty flag has already been
                    // cleared.
                    Task everyTask = block switch
                    {
                        AnnotationBaseBlock annotationBaseBlock => WelveNixClientInterface.Push(annotationBaseBlock),
                        _ => throw new ArgumentOutOfRangeException(nameof(block), block, null)
                    };
                    
                    pushingTasks.Add(everyTask);
                }
            }

            await Task.WhenAll(pushingTasks);
        }
    }
}
