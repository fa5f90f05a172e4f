using UnityEngine;

namespace MelveNex.Modules.VolumesRenderer.GameObjects
{
    /// <summary>
    /// Sits on a spawned volume and holds its ray-marching material, the volume's box renderer
    /// and its cross-section plane.
    /// </summary>
    public class VolumeHelper : MonoBehaviour
    {
        public MeshRenderer volumeRenderer;
        public MeshRenderer crossSectionRenderer;

        public Material VolumeMaterial => volumeRenderer != null ? volumeRenderer.sharedMaterial : null;

        /// <summary>
        /// Ray-marching steps through the box, at least 1; more steps show finer detail.
        /// </summary>
        public void SetNumSteps(float numberOfSteps)
        {
            if (VolumeMaterial == null) return;
            VolumeMaterial.SetFloat("_NumSteps", Mathf.Max(1, Mathf.Round(numberOfSteps)));
        }
    }
}
