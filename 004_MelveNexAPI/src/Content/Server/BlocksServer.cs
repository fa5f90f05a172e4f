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
using MelveNex.Modules.WelveNixClient;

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
