using MelveNex.Core.Helpers;
using MelveNex.Core.MelveNexRoutines.Helpers;
using UnityEngine;
using System.Threading.Tasks;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace MelveNex.Testing.Helpers
{
    /// <summary>
    /// All screenshot checks assume 1920x1080; references stored at another size fail validation.
    /// </summary>
    public static class Screenshots
    {
        // Can be captured in headless mode given the display is set to 1920x1080 in
        // Edit -> Project Settings -> Player -> Display Resolution Dialog.
        public const int Width = 1920;
        public const int Height = 1080;

        /// <summary>
        /// Only logs and returns false on a mismatch; callers here ignore the result and go on.
        /// </summary>
        public static bool Validate(Image<Rgba32> image)
        {
            if (image.Width != Width || image.Height != Height)
            {
                Debug.LogError($"Screenshot has wrong resolution.");
                return false;
            }
            return true;
        }

        public static bool Validate(Texture2D texture)
        {
            if (texture.width != Width || texture.height != Height)
            {
                Debug.LogError($"Screenshot has wrong resolution.");
                return false;
            }
            return true;
        }

        internal static async Task CaptureScreenshotAsync(string path, int framesToWait = 60)
        {
            if (File.Exists(path))
            {
                // The old file is removed first so the wait below cannot be satisfied by a stale
                // screenshot.
                await Files.DeleteAsync(path, 60);
            }

            // Given this will work in the background, we are on our own to check its progress.
            // If it fails in capturing the screenshot, it will throw a log error in the console.
            // These errors are not caught by test framework, so they cannot be asserted for failing the test!
            ScreenCapture.CaptureScreenshot(path);

            // Existence only means the file has been created; it does not prove it has finished
            // being written.
            await Files.WaitUntilFileExists(path, framesToWait);
        }

        internal static async Task<Texture2D> CaptureScreenshotAsTexture()
        {
            // Capturing at the end of frame gets the fully rendered frame, as Unity requires for
            // this capture call.
            await Async.EndOfFrame();

            // Should never give incorrect resolution, otherwise the test expectations are broken.
            Texture2D result = ScreenCapture.CaptureScreenshotAsTexture();

            Validate(result);

            return result;
        }

        internal static async Task<Image<Rgba32>> CaptureScreenshotAsImage()
        {
            Texture2D texture2d = await CaptureScreenshotAsTexture();

            // Should never give incorrect resolution, otherwise the test expectations are broken.
            Image<Rgba32> result = Images.ConvertImage(texture2d);

            Validate(result);

            return result;
        }

        internal static async Task Save(string path, Image<Rgba32> image)
        {
            Validate(image);

            await Images.Save(path, image);
        }

        internal static void Save(string path, ImageHash hash)
        {
            Images.Save(path, hash);
        }

        internal static Image<Rgba32> LoadImage(string path)
        {
            Image<Rgba32> result = Images.LoadImage(path);

            Validate(result);

            return result;
        }

        internal static ImageHash LoadHash(string path)
        {
            return Images.LoadHash(path);
        }

        internal static ImageHash Hash(Image<Rgba32> image)
        {
            return Images.Hash(image);
        }

        internal static ImageHashSimilarity Compare(ImageHash hash0, ImageHash hash1)
        {
            return Images.Compare(hash0, hash1);
        }

        internal static Image<Rgba32> Diff(Image<Rgba32> image0, Image<Rgba32> image1)
        {
            return Images.Diff(image0, image1);
        }
    }
}
