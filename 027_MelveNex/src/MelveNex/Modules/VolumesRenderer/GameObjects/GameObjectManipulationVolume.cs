using MelveNex.Core.Data.MelveNexContent;
using UnityEngine;

namespace MelveNex.Modules.VolumesRenderer.GameObjects
{
    /// <summary>
    /// Changes to a spawned volume's look: its colour bar, value window and cross-section plane.
    /// </summary>
    public static class GameObjectManipulationVolume
    {
        /// <summary>
        /// Width of the colour bar texture made from a gradient.
        /// </summary>
        private const int ColorBarWidth = 256;

        public static void SetActiveCrossSectionPlane(MelveNexVolume melveNexVolume, bool isActive)
        {
            melveNexVolume.VolumeState.CutPlaneIsActive = isActive;
            melveNexVolume.MelveNexCrossSection?.GameObject?.SetActive(isActive);

            var helper = melveNexVolume.GameObject != null ? melveNexVolume.GameObject.GetComponent<VolumeHelper>() : null;
            helper?.VolumeMaterial?.SetFloat("_CutPlaneActive", isActive ? 1f : 0f);
        }

        /// <summary>
        /// The gradient sampled into a 256x1 colour bar.
        /// </summary>
        public static void Change3DTextureColor(GameObject volumeGameObject, Gradient gradient)
        {
            var colorBar = new Texture2D(ColorBarWidth, 1) { name = "ColorBar" };
            for (int x = 0; x < ColorBarWidth; x++)
            {
                colorBar.SetPixel(x, 0, gradient.Evaluate(x / (float)(ColorBarWidth - 1)));
            }

            colorBar.Apply();
            Change3DTextureColor(volumeGameObject, colorBar);
        }

        /// <summary>
        /// The colour bar (value to colour) of the volume and its cross-section.
        /// </summary>
        public static void Change3DTextureColor(GameObject volumeGameObject, Texture2D colorBar)
        {
            if (volumeGameObject == null) return;

            foreach (var renderer in volumeGameObject.GetComponentsInChildren<MeshRenderer>(true))
            {
                renderer.sharedMaterial?.SetTexture("_TFTex", colorBar);
            }
        }

        /// <summary>
        /// Only normalised values between x and y are shown.
        /// </summary>
        public static void ChangeSharedMaterialThreshold(MelveNexVolume melveNexVolume, Vector2 threshold)
        {
            if (melveNexVolume.GameObject == null) return;

            foreach (var renderer in melveNexVolume.GameObject.GetComponentsInChildren<MeshRenderer>(true))
            {
                renderer.sharedMaterial?.SetFloat("_MinVal", Mathf.Min(threshold.x, threshold.y));
                renderer.sharedMaterial?.SetFloat("_MaxVal", Mathf.Max(threshold.x, threshold.y));
            }
        }
    }
}
