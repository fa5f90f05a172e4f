using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.VolumesRenderer.GameObjects;
using UnityEngine;
using UnityEngine.VFX;

namespace MelveNex.Modules.VolumesRenderer
{
    /// <summary>
    /// Volumes in a space: a ray-marched box filling the grid's extent (one 3D texture per time
    /// slice), its cross-section plane, and particle volumes shown by a visual effect.
    /// </summary>
    public static class VolumesRendererInterface
    {
        /// <summary>
        /// The box over the grid's extent, placed with the space's scaling, showing the state's
        /// time slice.
        /// </summary>
        public static void SpawnStaticVolumeAndSetState(MelveNexVolume melveNexVolume, MelveNexSpace space)
        {
            melveNexVolume.Space = space;

            GameObject volumeObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
            volumeObject.name = melveNexVolume.Name;
            volumeObject.transform.SetParent(space.ContainerTransform, false);
            PlaceInExtent(volumeObject.transform, melveNexVolume.WelveNixVolume?.Header, space);

            var volumeRenderer = volumeObject.GetComponent<MeshRenderer>();
            volumeRenderer.sharedMaterial = new Material(Shader.Find("VolumeRendering/RayMarching")) { name = melveNexVolume.Name };

            var helper = volumeObject.AddComponent<VolumeHelper>();
            helper.volumeRenderer = volumeRenderer;

            melveNexVolume.SetupCoreComponents(volumeObject);
            melveNexVolume.WorldInteractableData?.renderersToHighlight.Add(volumeRenderer);

            Change3DTextureValues(melveNexVolume, melveNexVolume.ActiveTimeSlice);
            volumeObject.SetActive(melveNexVolume.VolumeState.IsActive);
        }

        /// <summary>
        /// The cross-section plane inside the volume's box, showing the same slice; it follows
        /// the state's stored cut plane and is shown only while the cut plane is active.
        /// </summary>
        public static void SpawnVolumeSliceAndSetState(MelveNexVolume melveNexVolume)
        {
            if (melveNexVolume.GameObject == null) return;

            GameObject planeObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
            planeObject.name = melveNexVolume.Name + " Cross Section";
            planeObject.transform.SetParent(melveNexVolume.GameObject.transform, false);

            var planeRenderer = planeObject.GetComponent<MeshRenderer>();
            planeRenderer.sharedMaterial = new Material(Shader.Find("VolumeRendering/CrossSection")) { name = planeObject.name };

            var crossSection = new MelveNexCrossSection(melveNexVolume, melveNexVolume.DataId)
            {
                MeshRenderer = planeRenderer
            };
            crossSection.SetupCoreComponents(planeObject);
            crossSection.Name = planeObject.name;
            melveNexVolume.MelveNexCrossSection = crossSection;
            melveNexVolume.VolumeState.CutPlaneTransform = planeObject.transform;

            var helper = melveNexVolume.GameObject.GetComponent<VolumeHelper>();
            if (helper != null)
            {
                helper.crossSectionRenderer = planeRenderer;
            }

            Change3DTextureValues(melveNexVolume, melveNexVolume.ActiveTimeSlice);
            SetCutPlaneState(crossSection, melveNexVolume.VolumeState);
        }

        /// <summary>
        /// The particles' 3D texture handed to a visual effect in the space's container.
        /// </summary>
        public static void SpawnParticlesVolumeAndSetState(MelveNexVolume melveNexVolume, MelveNexSpace space)
        {
            melveNexVolume.Space = space;

            GameObject particlesObject = MelveNexLoader.VectorParticles != null
                ? Object.Instantiate(MelveNexLoader.VectorParticles, space.ContainerTransform, false)
                : new GameObject();
            if (MelveNexLoader.VectorParticles == null)
            {
                particlesObject.transform.SetParent(space.ContainerTransform, false);
            }

            particlesObject.name = melveNexVolume.Name;
            var visualEffect = particlesObject.TryGetComponent(out VisualEffect found) ? found : particlesObject.AddComponent<VisualEffect>();
            visualEffect.SetTexture("Texture", melveNexVolume.ParticlesTexture);
            melveNexVolume.visualEffect = visualEffect;

            melveNexVolume.SetupCoreComponents(particlesObject);
            particlesObject.SetActive(melveNexVolume.VolumeState.IsActive);
        }

        /// <summary>
        /// Shows time slice `slice` (clamped to the slices there are) in the box and the cross
        /// section.
        /// </summary>
        public static void Change3DTextureValues(MelveNexVolume melveNexVolume, int slice)
        {
            WelveNixGrid grid = melveNexVolume.WelveNixVolume?.Grid;
            Texture3D[] textures = grid?.NormalizedGrids ?? grid?.Grids;
            if (textures == null || textures.Length == 0 || melveNexVolume.GameObject == null) return;

            Texture3D texture = textures[Mathf.Clamp(slice, 0, textures.Length - 1)];
            foreach (var renderer in melveNexVolume.GameObject.GetComponentsInChildren<MeshRenderer>(true))
            {
                renderer.sharedMaterial?.SetTexture("_DataTex", texture);
            }
        }

        /// <summary>
        /// Puts the cross section where the state's cut plane was stored and shows it while the
        /// cut plane is active.
        /// </summary>
        public static void SetCutPlaneState(MelveNexCrossSection crossSection, VolumeState volumeState)
        {
            if (crossSection?.GameObject == null) return;

            if (volumeState.CutPlaneTransformStore != null)
            {
                GameObjectsUtilities.SetTransformFromSerializedObject(crossSection.GameObject.transform, volumeState.CutPlaneTransformStore);
            }

            crossSection.GameObject.SetActive(volumeState.CutPlaneIsActive);
            if (crossSection.ParentContent is MelveNexVolume volume && volume.GameObject != null)
            {
                volume.GameObject.GetComponent<VolumeHelper>()?.VolumeMaterial?.SetFloat("_CutPlaneActive", volumeState.CutPlaneIsActive ? 1f : 0f);
            }
        }

        /// <summary>
        /// Centre and size of the grid's extent in game units; a grid without an extent keeps a
        /// unit box.
        /// </summary>
        private static void PlaceInExtent(Transform volumeTransform, WelveNixGridHeader header, MelveNexSpace space)
        {
            if (header == null || !header.IsExtentSet) return;

            var min = new Vector3(header.XMin, header.YMin, header.ZMin);
            var max = new Vector3(header.XMax, header.YMax, header.ZMax);
            var scaling = space.ScalingParam;
            Vector3 gameMin = scaling != null ? scaling.ScaleAndShift(min) : min;
            Vector3 gameMax = scaling != null ? scaling.ScaleAndShift(max) : max;

            volumeTransform.localPosition = (gameMin + gameMax) / 2f;
            volumeTransform.localScale = new Vector3(Mathf.Abs(gameMax.x - gameMin.x), Mathf.Abs(gameMax.y - gameMin.y),
                Mathf.Abs(gameMax.z - gameMin.z));
        }
    }
}
