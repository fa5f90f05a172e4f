/*
 * Connects the image viewer panel with annotation image blocks. RegisterImageViewerCallbacks wires
 * the panel's close button, the zoom button and the zoom explorer's close action.
 * RegisterAnnotationImageBlockCallbacks wires each block's path field and buttons. The static
 * _viewerPanelTexture links the two: OpenViewerPanel sets it, and the zoom button reads it. While
 * the zoom explorer is open, UserPointingAtGUI.ExternalOverlay is true; closing the explorer
 * clears it after 0.1 s.
 */
using WelveNia.Container.Blocks;
using WelveNia.InputControls.Buttons;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;


namespace MelveNex.UI.UIActions.Dynamic.Inspector
{
    public static class GuiImageViewerCallbacks
    {
        #region Image Viewer
        
        /// <summary>
        /// Texture last shown in the panel. It stays null until a block opens the viewer, or when
        /// that block has no texture; the zoom button then only logs a message.
        /// </summary>
        private static Texture2D _viewerPanelTexture;
        /// <summary>
        /// Handlers are attached with +=, so calling this more than once attaches each handler
        /// again.
        /// </summary>
        public static void RegisterImageViewerCallbacks()
        {
            UIToolkitElements.ImageViewerPanel.Q<IconButtonWithLabel>("panel-close-button").Button.clicked += ()=>
            {
                UIToolkitElements.ImageViewerPanel.style.display = DisplayStyle.None;
            };
            Images.RegisterActionOnImageViewExplorerClose(ShowNormalGUI);
            UIToolkitElements.ImageViewerPanelZoomExploreButton.clicked += () =>
            {
                if (_viewerPanelTexture == null)
                {
                    UserLog.AddMessage("There is no image to view");
                    return;
                }
                Images.OpenImageZoomExplorer(_viewerPanelTexture);
                UserPointingAtGUI.ExternalOverlay = true;
            };
        }

        private static void ShowNormalGUI()
        {
            // The flag is cleared 0.1 seconds after the zoom explorer closes rather than at once.
            StaticCoroutineManager.DoActionAfterSeconds(()=> UserPointingAtGUI.ExternalOverlay = false, 0.1f);
        }

        public static void RegisterAnnotationImageBlockCallbacks(AnnotationImageBlock block)
        {
            var view = (ImageBlockControl)block.VisualElement;
            
            var imagePathTextField = view.imagePathTextField;
            // Typing a path writes it to the block and then applies it through
            // AnnotationsBlocksActionsAPI.
            imagePathTextField.RegisterValueChangedCallback(evt =>
            {
                block.ImagePath = evt.newValue;
                AnnotationsBlocksActionsAPI.ChangeImageBlockPath(block);
            });
            // Once a second the field is reset to block.ImagePath, so path changes made elsewhere
            // show up. If the value differs, assigning it fires the callback above, which writes
            // the same path back to the block.
            imagePathTextField.schedule.Execute(() => imagePathTextField.value = block.ImagePath).Every(1000);
            
            var openExplorerButton = view.openExplorer;
            var openViewerButton = view.OpenViewer;
            var uploadButton = view.UploadImage;
            
            openExplorerButton.clicked += () => AnnotationsBlocksActionsAPI.BrowseForImage(block);
            openViewerButton.clicked += () => OpenViewerPanel(block);
            uploadButton.clicked += () => AnnotationsBlocksActionsAPI.UploadImageToBlob(block);
        }

        private static void OpenViewerPanel(AnnotationImageBlock block)
        {
            _viewerPanelTexture = block.Texture;
            // Shows "missing" when the block has no texture; otherwise it shows the texture's
            // name.
            UIToolkitElements.ImageViewerPanelFilePath.text = block.Texture == null? "missing" : block.Texture.name;
            UIToolkitElements.ImageViewerPanelContent.style.backgroundImage = block.Texture;
            if (block.Texture != null)
            {
                var height = block.Texture.height;
                // Height is capped at 400, so a 256-pixel texture stays 256 and a 1024-pixel one
                // becomes 400. Without a texture, the previous height stays.
                height = height < 400 ? height : 400;
                UIToolkitElements.ImageViewerPanelContent.style.height = height;
            }
            UIToolkitElements.ImageViewerPanel.style.display = DisplayStyle.Flex;
        }

        #endregion
    }
}
