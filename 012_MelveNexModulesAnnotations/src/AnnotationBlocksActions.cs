using System.IO;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using WelveNia.Container.Blocks;
using UnityEngine;
using UnityEngine.UIElements;
using Random = MelveNex.Core.PrimalRoutines.Random;

namespace MelveNex.Modules.Annotations
{
    /// <summary>
    /// Scene-side actions of annotation blocks: capturing a view from a camera and loading the
    /// picture of an image block.
    /// </summary>
    internal static class AnnotationBlocksActions
    {
        /// <summary>
        /// Places the view where the camera is, stores that pose and takes a screenshot as its
        /// thumbnail under a new thumbnail id.
        /// </summary>
        public static void Capture(Transform cameraTransform, AnnotationViewBlock view)
        {
            view.PositionTransform.position = cameraTransform.position;
            view.RotationTransform.rotation = cameraTransform.rotation;
            view.UnityTransformsToSerializableObject();

            // A new id for every capture, so a cached blob of an earlier capture is not reused.
            view.SetThumbnailId(Random.SystemRandom.Next().ToString());
            view.Thumbnail = ScreenCapture.CaptureScreenshotAsTexture();
        }

        /// <summary>
        /// Decodes the picture bytes into the block's texture. Bytes that are not a picture leave
        /// the texture unset.
        /// </summary>
        public static void LoadTextureFromByteArray(byte[] bytes, AnnotationImageBlock block)
        {
            var texture = new Texture2D(2, 2);
            if (bytes == null || !texture.LoadImage(bytes))
            {
                Debug.LogError($"Image block {block.Name}: the data is not a picture.");
                return;
            }

            block.Texture = texture;
        }

        /// <summary>
        /// Loads the picture from the block's local path.
        /// </summary>
        public static void LoadTextureFromLocalFile(AnnotationImageBlock block)
        {
            // A new block has no picture yet: nothing to load.
            if (string.IsNullOrEmpty(block.ImagePath)) return;
            if (!File.Exists(block.ImagePath))
            {
                Debug.LogError($"Image block {block.Name}: no file at \"{block.ImagePath}\".");
                return;
            }

            LoadTextureFromByteArray(File.ReadAllBytes(block.ImagePath), block);
        }

        /// <summary>
        /// Shows the block's texture in its panel's thumbnail.
        /// </summary>
        public static void SetThumbnailFromTexture(AnnotationImageBlock block)
        {
            if (block.VisualElement is not ImageBlockControl control || control.ImageThumbnail == null)
                return;

            control.ImageThumbnail.style.backgroundImage = block.Texture == null
                ? new StyleBackground(StyleKeyword.None)
                : new StyleBackground(block.Texture);
        }
    }
}
