/*
 * Builds textures from image files or bytes: a 2D texture decoded with LoadImage, and a 3D texture
 * whose voxels come from the pixels of a decoded PNG.
 */
using System.Linq;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Helpers
{
    public static class ImagesHelper
    {
        public static Texture2D LoadTextureFromLocalFile(string imagePath)
        {
            var bytes = FilesHelper.LoadBytesFromLocalFile(imagePath);
            if (bytes == null) return null;

            var tex = LoadTextureFromByteArray(bytes);
            return tex;
        }

        public static Texture2D LoadTextureFromByteArray(byte[] bytes)
        {
            // LoadImage replaces the size and contents with the decoded image, so the initial 2×2
            // size does not limit the result.
            var tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
            return tex;
        }

        public static Texture3D DecodePNGIntoPixelColors(this byte[] encodedPNG)
        {
            var loadedTexture = new Texture2D(2, 2);
            loadedTexture.LoadImage(encodedPNG);

            // Channels in 0..1 are scaled to bytes with truncation, so 0.5 becomes 127.
            var pixelColors = loadedTexture.GetPixels()
                .Select(p =>
                    new Color32((byte)(p.r * 255), (byte)(p.g * 255), (byte)(p.b * 255), (byte)(p.a * 255)))
                .ToArray();
            Object.Destroy(loadedTexture);

            // SetPixels32 needs exactly 70×100×70 = 490000 colors, so the PNG must hold that many
            // pixels, for example 700×700.
            var createdTexture = new Texture3D(70, 100, 70, TextureFormat.RGBA32, false);
            createdTexture.wrapMode = TextureWrapMode.Clamp;
            createdTexture.SetPixels32(pixelColors);
            createdTexture.Apply();

            return createdTexture;
        }
    }
}
