/*
 * Turns one quality level into Unity quality settings and values on the active URP asset; setting
 * BaselineGraphicsQuality stores the level and applies it at once. For example, Medium gives 2
 * MSAA samples, render scale 1, no HDR and a shadow distance of 35.
 */
using MelveNex.Core.Data.Settings;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace MelveNex.Modules.UniversalRenderPipeline
{
    /// <summary>
    /// The render pipeline's quality: the baseline sets render scale, anti-aliasing, HDR and
    /// shadow distance on the active URP asset.
    /// </summary>
    public static class UniversalRenderPipelineInterface
    {
        /// <summary>
        /// The initial High is not applied until the setter runs; until then the asset keeps its
        /// own values.
        /// </summary>
        private static BaselineGraphicsQuality _baselineGraphicsQuality = BaselineGraphicsQuality.High;

        public static BaselineGraphicsQuality BaselineGraphicsQuality
        {
            get => _baselineGraphicsQuality;
            set
            {
                _baselineGraphicsQuality = value;
                Apply(value);
            }
        }

        private static void Apply(BaselineGraphicsQuality quality)
        {
            int msaaSamples = quality switch
            {
                BaselineGraphicsQuality.Low => 1,
                BaselineGraphicsQuality.Medium => 2,
                _ => 4
            };
            // A single sample means no anti-aliasing, which QualitySettings expresses as 0.
            QualitySettings.antiAliasing = msaaSamples == 1 ? 0 : msaaSamples;

            // The current quality level's pipeline takes precedence over the default one. If the
            // pipeline is not URP, everything below is skipped, but antiAliasing has already been
            // set.
            var asset = (QualitySettings.renderPipeline ?? GraphicsSettings.renderPipelineAsset) as UniversalRenderPipelineAsset;
            if (asset == null) return;

            asset.msaaSampleCount = msaaSamples;
            asset.renderScale = quality == BaselineGraphicsQuality.Low ? 0.75f : 1f;
            asset.supportsHDR = quality == BaselineGraphicsQuality.High;
            asset.shadowDistance = quality switch
            {
                BaselineGraphicsQuality.Low => 20f,
                BaselineGraphicsQuality.Medium => 35f,
                _ => 50f
            };
        }
    }
}
