/*
 * Editor actions for annotation blocks. They follow hyperlinks to blocks or content, capture view
 * thumbnails, and zoom the camera to views. They also edit block fields and load, upload or
 * download view, QR-code and image textures. Edits change the block first, then optionally send
 * it: PushIf pushes the whole annotation without waiting, and image-path edits go through a
 * throttle shared by all image blocks. Blob uploads and downloads use the same key: an ImageType,
 * a file name and the block's SpaceId. An upload by one method can therefore be read back by its
 * matching download method.
 */
using System.IO;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.AppStateChangeCallbacks;
using MelveNex.API.Content.Server;
using MelveNex.API.Selection;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Modules.Annotations;
using MelveNex.Modules.Indicators;
using UnityEngine;
using UnityEngine.UIElements.Experimental;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.API.Content.Modification.Annotations
{
    /// <summary>
    /// Holder for common annotations actions used by all blocks
    /// These should be put be somewhere else, but AnnotationModule pulls too many dependencies
    /// </summary>
    public static class AnnotationsBlocksActionsAPI
    {
        /// <summary>
        /// Responsible for handling hyperlink interactions, the IDs are melveNexContentIds
        /// </summary>
        /// <param name="evt"></param>
        public static async void HyperlinkOnPointerUp(PointerUpLinkTagEvent evt)
        {
            // The link ID is looked up in two dictionaries of the last selected space: its blocks,
            // and its down-tree content. If the ID is in both, both paths run one after the other.
            var linkID = evt.linkID;

            var space = GlobalAppState.GlobalSelector.LastSelectedSpace;
            var allBlocks = space.GetDictionaryOfAllBlocks();
            var content = space.Contents.DownTreeContentDictionary;
            // A matching block is selected first. If its annotation has world-interactable data,
            // the camera is then focused on it.
            if (allBlocks.TryGetValue(linkID, out var block))
            {
                await Selection.SelectionAPI.SelectBlock(block);
                var annotation = block.Annotation;
                if(annotation.WorldInteractableData != null)
                {
                    await CameraActions.FocusWorldInteractable(annotation.WorldInteractableData, true);
                }
            }

            content.TryGetValue(linkID, out var contentBase);
            // An ID that names only a block, or nothing at all, ends here.
            if (contentBase == null)
            {
                return;
            }

            await SelectionAPI.SelectContent(contentBase);
            if(contentBase.WorldInteractableData != null)
            {
                await CameraActions.FocusWorldInteractable(contentBase.WorldInteractableData, true);
            }
        }
        
        /// <summary>
        /// Generates a capture for a view block using the main camera
        /// </summary>
        /// <param name="viewBlock"></param>
        public static async void Capture(AnnotationViewBlock viewBlock)
        {
            // Without a main camera no capture is made and nothing is uploaded.
            if (Camera.main == null)
            {
                Debug.LogError("Failed to find camera");
                return;
            }

            AnnotationsInterface.CaptureView(Camera.main.transform, viewBlock);
            Debug.Log("Pushed view block " + viewBlock.Address);
            // The PNG is stored under ThumbnailId and SpaceId as ImageType.View, which are the
            // same keys DownloadAndSetViewThumbnail reads. The method is async void, so callers
            // cannot await the upload.
            await ServerActionsAPI.PutImageInBlobTask(ImageType.View, viewBlock.Thumbnail.EncodeToPNG(), viewBlock.ThumbnailId, viewBlock.SpaceId);
        }
        
        /// <summary>
        /// Captures the view from the given camera; with syncWithServer the thumbnail is uploaded
        /// as in Capture(viewBlock).
        /// </summary>
        public static async void Capture(Transform cameraTransform, AnnotationViewBlock viewBlock, bool syncWithServer)
        {
            AnnotationsInterface.CaptureView(cameraTransform, viewBlock);
            // Without sync only the local capture happens.
            if (!syncWithServer)
            {
                return;
            }
            await ServerActionsAPI.PutImageInBlobTask(ImageType.View, viewBlock.Thumbnail.EncodeToPNG(), viewBlock.ThumbnailId, viewBlock.SpaceId);
        }

        /// <summary>
        /// A view block is zoomed to as its own view; any other block brings the main camera
        /// (the one the callers pass) onto the block's interactable.
        /// </summary>
        public static async Task ZoomTo(Transform cameraTransform, AnnotationBaseBlock block)
        {
            // A view block takes the full ZoomTo(view) path: state checkout, scale mode and a
            // per-platform camera move. A null block skips this branch and passes a null
            // interactable to the focus call.
            if (block is AnnotationViewBlock view)
            {
                await ZoomTo(view);
                return;
            }
            await CameraActions.FocusWorldInteractable(block?.WorldInteractable, true);
        }

        /// <summary>
        /// Renames the block (which queues the rename); with syncWithServer its annotation is pushed.
        /// </summary>
        public static void ChangeName(AnnotationBaseBlock block, string name, bool syncWithServer)
        {
            block.Name = name;
            PushIf(syncWithServer, block);
        }

        public static void ChangeText(AnnotationNoteBlock block, string text, bool syncWithServer)
        {
            block.Text = text;
            PushIf(syncWithServer, block);
        }

        /// <summary>
        /// Sets the pen size used for the sketch's next strokes.
        /// </summary>
        public static void ChangeSketchBlockThickness(AnnotationSketchBlock block, float thickness, bool syncWithServer)
        {
            block.SelectedThickness = thickness;
            PushIf(syncWithServer, block);
        }

        /// <summary>
        /// Sets the shape drawn at the callout's point and applies it.
        /// </summary>
        public static void ChangeCalloutShapeAtTheBase(AnnotationCalloutBlock block, AnnotationsCalloutGeometry geometry,
            bool syncWithServer)
        {
            // Any geometry other than Sphere or Cube maps to Pyramid.
            block.BlockPointShape = geometry switch
            {
                AnnotationsCalloutGeometry.Sphere => CalloutBlockPointShape.Sphere,
                AnnotationsCalloutGeometry.Cube => CalloutBlockPointShape.Cube,
                _ => CalloutBlockPointShape.Pyramid
            };
            block.UnityTransformsToSerializableObject();
            PushIf(syncWithServer, block);
        }

        private static void PushIf(bool syncWithServer, AnnotationBaseBlock block)
        {
            if (syncWithServer)
            {
                // The push task is discarded, so callers return before it finishes. The whole
                // annotation is sent, not just the edited block.
                _ = BlocksServer.PushAnnotationToServerAndAllClients(block.Annotation);
            }
        }

        public static async Task ZoomTo(AnnotationViewBlock view, bool forceRotateInXR = false)
        {
            // A null view does nothing, and the zoom indicator target is left as it was.
            if (view == null)
            {
                return;
            }
            
            // Waits until no camera focus is running, so this zoom does not start during another
            // focus.
            await Async.WaitUntilTrue(() => !ControlsState.IsDoingFocus);
            // The space's state is checked out before the scale mode is set and the camera moves,
            // and each step is awaited. A view with no saved state version takes the second call,
            // which passes -1 and the space in swapped order.
            if(view.SpaceStateVersion != null){
                await StateVersioning.CheckoutStateVersioning(view.Annotation.Space, view.SpaceStateVersion);
            }else{
                await StateVersioning.CheckoutStateVersioning(-1, view.Annotation.Space);
            }
            await Projects.GoToScaleMode(view.Space, view.SpaceScaleMode);
            // On XR the camera moves to the view's pose. On Android the space is turned when
            // forceRotateInXR is set; otherwise the camera focuses on the view's interactable.
            // Desktop moves nothing, Unassigned throws ArgumentOutOfRangeException, and any other
            // platform throws NotImplementedException.
            switch (AppConfig.Platform)
            {
                case Platform.XR:
                    await FocusCameraOnViewBlock(view);
                    break;
                case Platform.Android:
                    if (forceRotateInXR)
                    {
                        await RotateAndZoomToViewWithoutMovingCamera(view);
                    }
                    else
                    {
                        await CameraActions.FocusWorldInteractable(view.WorldInteractable, false);
                    }
                    break;
                case Platform.Desktop:
                    break;
                case Platform.Unassigned:
                    throw new System.ArgumentOutOfRangeException();
                default:
                    throw new System.NotImplementedException();
            }

            // Reached only when no earlier step threw.
            IndicatorsInterface.ZoomIndicatorTarget = null;
        }

        private static async Task RotateAndZoomToViewWithoutMovingCamera(AnnotationViewBlock view)
        {
            var mainCamera = Camera.main; // can use this reference because you can only open annotations when you focus on the world thus making the main camera fixed
            if (mainCamera == null)
            {
                throw new System.Exception("Main camera cannot be null.");
            }
            // The space's root pivot is moved so that the view's model lines up with the camera's
            // transform. The camera itself stays where it is.
            await Modules.RuntimeLevelDesign.RuntimeLevelDesignModuleFocus.ModifyASoItsChildBAlignsWithIndependentC(view.Space.RootSpace.PivotGameObject.transform, view.ModelGameObject.transform, mainCamera.transform);
        }
        
        private static async Task FocusCameraOnViewBlock(AnnotationViewBlock block)
        {
            // The camera goes to the position of the block's PositionTransform and the rotation of
            // its RotationTransform, which may be two different transforms.
            await Modules.RuntimeLevelDesign.RuntimeLevelDesignModuleFocus.MoveCameraTo(Camera.main, block.PositionTransform.position, block.RotationTransform.rotation, true);
        }
        
        /// <summary>
        /// Finds a view in a space given the view ID, null if not found
        /// </summary>
        /// <param name="space"></param>
        /// <param name="viewId"></param>
        /// <returns></returns>
        public static AnnotationViewBlock FindView(MelveNex.Core.Data.MelveNexContent.MelveNexSpace space, string viewId)
        {
            return AnnotationsInterface.FindView(space,viewId);
        }

        /// <summary>
        /// Downloads the thumbnail from the server and applies it to the texture
        /// </summary>
        /// <param name="annotationViewBlock"></param>
        /// <returns></returns>
        internal static async Task DownloadAndSetViewThumbnail(AnnotationViewBlock annotationViewBlock)
        {
            // Reads the same ImageType.View, ThumbnailId and SpaceId key that Capture uploads to,
            // and replaces any thumbnail the block already has.
            var texture = await ServerActionsAPI.DownLoadImageFromBlobIntoTexture(
                ImageType.View, annotationViewBlock.ThumbnailId, annotationViewBlock.SpaceId);
            annotationViewBlock.Thumbnail = texture;
        }
        
        /// <summary>
        /// Downloads the QRCode from the server and applies it to the texture
        /// </summary>
        /// <param name="block"></param>
        /// <returns></returns>
        internal static async Task DownloadAndSetViewQRCode(AnnotationViewBlock block)
        {
            // A failed download is logged and then rethrown, so callers still see the exception.
            try
            {
                var link = block.SharingLink;
                var texture = await ServerActionsAPI.DownLoadImageFromBlobIntoTexture(
                    ImageType.QrCode, block.SharingLink.Id, block.SpaceId);
                link.Code = texture;
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// This throttle is static, so all image blocks share one spacing. The interval is read
        /// from DeviceData once, when the type is first used.
        /// </summary>
        private static readonly TriggerSpacedActionData TriggerSpacedImagePath
            = new(GlobalAppState.DeviceData.TimeBetweenUpdatesRecords);

        public static async void BrowseForImage(AnnotationImageBlock block, bool syncWithServer=false)
        {
            // Whatever path the explorer returns replaces ImagePath before it is loaded.
            block.ImagePath = await Core.Helpers.FileExplorer.ExploreForFilePath();
            ChangeImageBlockPath(block, syncWithServer);
        }

        public static async void ChangeImageBlockPath(AnnotationImageBlock block, bool syncWithServer = false)
        {   
            // An uploaded block's ImagePath holds its blob file name, so it is not reloaded as a
            // URL or a local file.
            if (block.IsUploaded)
            {
                return;
            }
            // Paths starting with "http", which includes "https", are downloaded as a stream. Any
            // other path is read as a local file. Both branches then make the thumbnail from the
            // loaded texture.
            if (block.ImagePath.StartsWith("http"))
            {
               // Temporary until we have the actual share link
                var texture = await Modules.WelveNixClient.
                    WelveNixClientInterface.GetStreamFromUrl(block.ImagePath);
                AnnotationBlocksActions.LoadTextureFromByteArray(
                    texture, block);
            }
            else
            {
                AnnotationBlocksActions.LoadTextureFromLocalFile(block);
            }
            AnnotationBlocksActions.SetThumbnailFromTexture(block);
            // Without sync the change stays local.
            if (!syncWithServer)
            {
                return;
            }
            // When the throttle runs this action, it records an "Image Path" update page for the
            // block's space and then pushes the annotation.
            System.Action pushImagePath = () =>
                {
                    Update.CreateAndSetPageForState(block.Space, UpdatesContentType.Block, ActionType.Modification,
                        block.MelveNexContentId, "Image Path", block.ImagePath, block.Annotation.MelveNexContentId);
                    BlocksServer.PushAnnotationToServerAndAllClients(block.Annotation);
                };
            // The spaced action pushes at once for the first change, then once at the end of a burst.
            AdvancedCoroutines.TriggerSpacedAction(pushImagePath, TriggerSpacedImagePath);
        }

        public static async void UploadImageToBlob(AnnotationImageBlock block)
        {
            var texture = block.Texture;
            // A block with no texture uploads nothing.
            if (block.Texture == null)
            {
                return;
            }
            // The file name joins the annotation's resource ID and the block's resource ID. For
            // example, the IDs "a1" and "b7" give "a1_b7.png".
            var fileName = block.Annotation.WelveNixResourceId + "_" + block.WelveNixResourceId + ".png"; 
            try{
                await ServerActionsAPI.PutImageInBlobTask(
                    ImageType.View, texture.EncodeToPNG(), fileName, block.SpaceId);
                // IsUploaded and ImagePath change only after the upload succeeds. After a failure
                // the block keeps its old path and can still be reloaded.
                block.IsUploaded = true;
                block.ImagePath = fileName;
                // The path change goes into the block's update buffer, labelled with the block's
                // name, before listeners hear OnBaseBlockChanged.
                block.TrySetUpdateBuffer(Update.CreateUpdateForBlocks(UpdatesContentType.AnnotationBlock, ActionType.Modify,
                    block.MelveNexContentId, block.Annotation.MelveNexContentId, "Image Path", block.ImagePath, entryName: block.Name));
                AnnotationBaseBlock.OnBaseBlockChanged?.Invoke(block);
                block.HidePathField();
            }
            catch (System.Exception e)
            {
                // The failure is only logged. The async void caller cannot observe it.
                Debug.LogError("Image (" + fileName + ") upload failed: " + e.Message);
            }
        }
        
        internal static async Task DownloadAndSetImage(AnnotationImageBlock imageBlock)
        {
            // ImagePath is used as the blob file name, matching what UploadImageToBlob stores
            // under ImageType.View and the block's SpaceId.
            var texture = await ServerActionsAPI.DownLoadImageFromBlobIntoTexture(
                ImageType.View, imageBlock.ImagePath, imageBlock.SpaceId);
            imageBlock.Texture = texture;
            AnnotationBlocksActions.SetThumbnailFromTexture(imageBlock);
            imageBlock.HidePathField();
        }
    }
}
