using System.Collections.Generic;
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// Helpers that turn colour bars into textures.
    /// </summary>
    public static class ColorBarsUtils
    {
        /// <summary>
        /// Builds a one-row texture with one texel per colour, in list order. Point filtering and
        /// clamping keep each colour a separate band, so neighbouring entries never blend.
        /// </summary>
        public static Texture2D ConvertListColorsToTexture(List<Color> colors)
        {
            var texture = new Texture2D(colors.Count, 1, TextureFormat.RGBA32, false)
            {
                filterMode = FilterMode.Point,
                wrapMode = TextureWrapMode.Clamp
            };

            texture.SetPixels(colors.ToArray());
            texture.Apply();
            return texture;
        }
    }
}
