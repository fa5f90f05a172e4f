/*
 * Sets thumbnails as element backgrounds, optionally cropped to a centred square, and scrolls a
 * ScrollView to a child element. Cropped textures are created here and tracked per element, so the
 * next ApplyThumbnail on the same element destroys the old one first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    public static class UIToolkitHelper
    {
        /// <summary>
        /// Weak keys let elements be collected while each still maps to the cropped texture created
        /// for it.
        /// </summary>
        private static readonly ConditionalWeakTable<VisualElement, Texture2D> CroppedTextures = new ConditionalWeakTable<VisualElement, Texture2D>();

        private static void ReleaseCroppedTexture(VisualElement visualElement)
        {
            if (!CroppedTextures.TryGetValue(visualElement, out var previous)) return;
            CroppedTextures.Remove(visualElement);
            // The entry is removed before the destroy step, so a null or already destroyed texture
            // still clears the mapping.
            if (previous == null) return;
            // Play mode uses Destroy; edit mode needs DestroyImmediate because deferred
            // destruction is not allowed there.
            if (Application.isPlaying) UnityEngine.Object.Destroy(previous);
            else UnityEngine.Object.DestroyImmediate(previous);
        }
        public static void ApplyThumbnail(VisualElement visualElement, Texture2D thumbnail, bool crop = false)
        {
            ReleaseCroppedTexture(visualElement);
            if (crop)
            {
                var squareSize = Mathf.Min(thumbnail.width, thumbnail.height);
                var croppedTexture = new Texture2D(squareSize, squareSize);
                // For a 1920x1080 image the square is 1080, read from x = 420, y = 0, which is the
                // horizontal centre.
                var pixels = thumbnail.GetPixels((thumbnail.width - squareSize) / 2, (thumbnail.height - squareSize) / 2, squareSize, squareSize);
                croppedTexture.SetPixels(pixels);
                croppedTexture.Apply();
                visualElement.style.backgroundImage = croppedTexture;
                CroppedTextures.Add(visualElement, croppedTexture);
                return;
            }

            // Uncropped thumbnails are not tracked, so this code never destroys them.
            visualElement.style.backgroundImage = new StyleBackground(thumbnail);
        }

        public static async Task TryToScrollTo(ScrollView scrollView, VisualElement visualElement)
        {
            // Elements outside the content container are ignored; otherwise ScrollTo runs after a
            // 100 ms wait.
            if(!scrollView.contentContainer.Contains(visualElement)) return;
            
            await Task.Delay(100);
            scrollView.ScrollTo(visualElement);
        }
    }
}
