/*
 * Creates annotations for content items and fills them with blocks, either new ones picked by the
 * user or ones rebuilt from stored block addresses. Every block goes through the async AddBlock.
 * It spawns the block and parents it to the annotated content. It then rebuilds the GUI of a new
 * block, or starts a background server load for an existing one, and calls BindBlockActions. With
 * syncing on, adding and removing push an update into the content's BaseState buffer and apply it
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.Selection;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Annotations;
using MelveNex.Modules.WelveNixClient;
using Plugins.elleLin.Modules.ClippingPrimitives;
using UnityEngine;

namespace MelveNex.API.Content.Allocation.Annotations
{
    public static class AnnotationsAPI
    {
        /// <summary>
        /// Create new annotation to annotate specified content.
        /// DOES NOT add annotation blocks!
        /// </summary>
        /// <param name="annotatedContent">Content to be annotated with this annotation.</param>
        /// <returns></returns>
        public static MelveNexAnnotation NewAnnotation(MelveNexContentBase annotatedContent)
        {
            return AnnotationsInterface.NewAnnotation(annotatedContent, annotatedContent.MelveNexContentId,
                MelveNex.Core.PrimalRoutines.Random.GetRandomAnimalName());
        }

        /// <summary>
        /// Rebuilds an annotation from saved metadata by adding one block per stored address, in
        /// list order, through the synchronous AddBlock. Nothing is awaited, so all blocks are
        /// added before the task is returned.
        /// </summary>
        internal static async Task<MelveNexAnnotation> LoadBlocks(
            MelveNexContentBase annotatedContent, AnnotationMeta annotationMeta)
        {
            MelveNexAnnotation annotation = AnnotationsInterface.NewAnnotation(
                annotatedContent, annotationMeta.BlockClassId, annotationMeta.OriginalBlockClassName, false);

            // Spawning failures are already caught inside the async AddBlock, which returns null.
            // A NotImplementedException caught here can therefore come only from parsing the
            // address, and that address is skipped. Other parsing exceptions are not caught and
            // end the loop.
            foreach (string blockAddress in annotationMeta.BlocksAddresses)
                try
                {
                    AnnotationsBlocksAPI.AddBlock(annotation, blockAddress);
                }
                catch (NotImplementedException e)
                {
                    Debug.LogWarning($"Loading block with address {blockAddress} is not implemented. " +
                                     $"Suppressed exception: {e.Message}");
                }

            return annotation;
        }
    }


    public static class AnnotationsBlocksAPI
    {
        /// <summary>
        /// Hook run on each block the async AddBlock creates without error, before the block is
        /// returned; it is a no-op while nothing is subscribed.
        /// </summary>
        public static Action<AnnotationBaseBlock> BindBlockActions;

        /// <summary>
        /// Uses the selected content's linked annotation, or creates one when none is linked, and
        /// adds the block with server sync on. Returns null for video player blocks or when adding
        /// fails.
        /// </summary>
        public static async Task<BaseBlock> AddNewBlockToLastSelectedAnnotation(BlockType blockType)
        {
            if (blockType == BlockType.VideoPlayer)
            {
                UserLog.AddMessage("Video player plugin is not installed.");
                return null;
            }

            MelveNexContentBase selectedContent = GlobalSelector.SelectedContent;

            MelveNexAnnotation annot = selectedContent.LinkedAnnotation == null
                ? AnnotationsAPI.NewAnnotation(selectedContent)
                : selectedContent.LinkedAnnotation;

            AnnotationBaseBlock block = await AddBlock(
                new BaseBlockArgs(blockType), annot, true);

            return block;
        }

        #region AddBlock

        /// <summary>
        /// Parses the address into block arguments and optionally overrides the name. It then waits
        /// synchronously on the async overload. Exceptions thrown while parsing are not caught
        /// here.
        /// </summary>
        public static AnnotationBaseBlock AddBlock(MelveNexAnnotation annotation, string blockAddress,
            bool isNew = false, string blockName = null)
        {
            BaseBlockArgs baseBlockArgs = AnnotationsInterface.ParseBaseBlockArgs(blockAddress, isNew);
            if (blockName != null) baseBlockArgs.BlockName = blockName;
            return AddBlock(baseBlockArgs, annotation).Result;
        }

        /// <summary>
        /// Any exception from spawning becomes a logged error and a null result, so callers must
        /// handle null; BindBlockActions runs only for created blocks.
        /// </summary>
        internal static async Task<AnnotationBaseBlock> AddBlock(BaseBlockArgs baseBlockArgs,
            MelveNexAnnotation annotation, bool syncWithServer = false)
        {
            try
            {
                AnnotationBaseBlock block = await _AddBlock(baseBlockArgs, annotation, syncWithServer);
                BindBlockActions?.Invoke(block);
                return block;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError($"Failed to add block.");
                return null;
            }
        }

        static async Task<AnnotationBaseBlock> _AddBlock(
            BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation, bool syncWithServer = false)
        {
            AnnotationBaseBlock block =
                AnnotationsInterface.SpawnBlock(baseBlockArgs, annotation);

            block.ParentContent = annotation.AnnotatedContent;

            // The load task is discarded, so the block is returned before its server data, images
            // or polylines arrive, and errors from that load are not seen here.
            if (!block.IsNew)
            {
                _ = LoadBlockFromServer(block);
            }
            else
            {
                block.RebuildGUI();
            }

            // Only synced additions create an add-block update; loads from stored addresses use
            // the default false, so existing blocks are not announced again.
            if (syncWithServer)
            {
                annotation.AnnotatedContent.BaseState.TrySetUpdateBuffer(
                    UpdatesFactory.CreateUpdateAddBlock(block));
                annotation.AnnotatedContent.BaseState.ApplyBaseState();
            }

            return block;
        }

        /// <summary>
        /// Reads the block from the server and rebuilds it, then does follow-up work by block type;
        /// other types get no extra step.
        /// </summary>
        internal static async Task LoadBlockFromServer(AnnotationBaseBlock block)
        {
            await WelveNixClientInterface.ReadIntoAnnotationBlock(block);

            block.RebuildBlock();

            switch (block)
            {
                case AnnotationViewBlock viewBlock:
                {
                    // Thumbnail and QR code downloads run side by side and are awaited together;
                    // each is skipped when its source is missing.
                    List<Task> downloadingTasks = new();

                    if (viewBlock.ThumbnailId != null)
                    {
                        downloadingTasks.Add(AnnotationsBlocksActionsAPI.DownloadAndSetViewThumbnail(viewBlock));
                    }

                    if (!string.IsNullOrEmpty(viewBlock.SharingLink.Url))
                    {
                        downloadingTasks.Add(AnnotationsBlocksActionsAPI.DownloadAndSetViewQRCode(viewBlock));
                    }

                    await Task.WhenAll(downloadingTasks);
                    break;
                }
                case AnnotationImageBlock imageBlock:
                {
                    if (imageBlock.IsUploaded)
                        await AnnotationsBlocksActionsAPI.DownloadAndSetImage(imageBlock);
                    else
                        AnnotationsBlocksActionsAPI.ChangeImageBlockPath(imageBlock);
                    break;
                }
                case AnnotationClipBlock clipBlock:
                {
                    if (!clipBlock.IsEnabled) break; // If the clipping was disabled, do not enable it.

                    // An enabled clip is switched off and then on again after its data was read,
                    // rather than only set on.
                    ClippingPrimitivesInterface.SetClippingPrimitiveEnabled(clipBlock, false);

                    ClippingPrimitivesInterface.SetClippingPrimitiveEnabled(clipBlock, true);

                    break;
                }
                case AnnotationSketchBlock sketchBlock:
                {
                    await Sketching.PullAndSpawnAllPolylines(sketchBlock);

                    break;
                }
            }
        }

        #endregion

        #region RemoveBlock

        public static async Task RemoveBlock(AnnotationBaseBlock block, bool syncWithServer = false)
        {
            // If the block is selected, select its parent content
            if (GlobalSelector.IsSelected(block)) await SelectionAPI.SelectContent(block.ParentContent);

            AnnotationsInterface.RemoveBlock(block);
            Debug.Log($"Deleted block {block.Name} from content {block.ParentContent.Name}");
            if (syncWithServer)
            {
                // The blocks left take their places as orders (MoveBlock reads Order as the place),
                // each pushed as a move.
                block.Annotation.SortList();
                // After SortList, each block's position becomes its order, so three remaining
                // blocks get orders 0, 1 and 2.
                for (var i = 0; i < block.Annotation.Blocks.Count; i++) block.Annotation.Blocks[i].Order = i;
                block.ParentContent.BaseState.TrySetUpdateBuffer(
                    UpdatesFactory.CreateUpdateRemoveBlock(block));
                block.ParentContent.BaseState.ApplyBaseState();
            }
        }

        #endregion

        #region Mover

        /// <summary>
        /// Passes false as MoveBlock's second argument; MoveBlockUp leaves that argument at its
        /// default.
        /// </summary>
        public static void MoveBlockDown(AnnotationBaseBlock block)
        {
            AnnotationsInterface.MoveBlock(block, false);
        }

        public static void MoveBlockUp(AnnotationBaseBlock block)
        {
            AnnotationsInterface.MoveBlock(block);
        }

        #endregion
    }
}
