using System;
using System.Collections.Generic;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.WelveNix;
using UnityEngine;
using UnityEngine.VFX;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// A gridded volume of a space (one or more attributes over time slices), shown as a volume,
    /// a mesh or particles, with its cross section.
    /// </summary>
    public sealed class MelveNexVolume : MelveNexContentBase
    {
        public enum VolumeType
        {
            Normal,
            Static,
            Mesh,
            Particles
        }

        public VolumeType volumeType;
        public VolumeState VolumeState;

        /// <summary>
        /// The grid read from the server; null for particle volumes, which come as a picture.
        /// </summary>
        public readonly WelveNixVolume WelveNixVolume;

        public readonly Texture3D ParticlesTexture;
        public VisualEffect visualEffect;
        public MelveNexCrossSection MelveNexCrossSection;

        public override MelveNexContentType Type =>
            volumeType == VolumeType.Particles ? MelveNexContentType.ParticleVolume : MelveNexContentType.Volume;

        public override BaseState BaseState
        {
            get => VolumeState;
            protected set => VolumeState = (VolumeState)value;
        }

        /// <summary>
        /// The time slice shown, kept in the state.
        /// </summary>
        public int ActiveTimeSlice
        {
            get => VolumeState?.DataTime ?? 0;
            set => VolumeState.DataTime = value;
        }

        public List<string> GridAttrNames => WelveNixVolume?.Grid?.GridAttrNames ?? new List<string>();

        /// <summary>
        /// Number of cells along x, y and z.
        /// </summary>
        public int[] DataShape => WelveNixVolume?.Header?.DataShape;

        public MelveNexVolume(WelveNixVolume welveNixVolume, string volumeName) : base(welveNixVolume.DataId, 0)
        {
            WelveNixVolume = welveNixVolume;
            volumeType = VolumeType.Normal;
            Name = volumeName;
            VolumeState = new VolumeState(this, DataHasher);
            RootState = VolumeState;
        }

        public MelveNexVolume(Texture3D particlesTexture, string dataId, string volumeName) : base(dataId, 0)
        {
            ParticlesTexture = particlesTexture;
            volumeType = VolumeType.Particles;
            Name = volumeName;
            VolumeState = new VolumeState(this, DataHasher);
            RootState = VolumeState;
        }

        /// <summary>
        /// Gives the cross section the volume's scale, so its plane spans the whole volume.
        /// </summary>
        public void UpdateCrossSectionLocalScale()
        {
            var crossSectionObject = MelveNexCrossSection?.GameObject;
            if (crossSectionObject == null || GameObject == null)
            {
                return;
            }

            crossSectionObject.transform.localScale = GameObject.transform.localScale;
        }
        /// <summary>
        /// Voxel-centre positions along each axis in world space, refreshed by
        /// UpdateAxisCoordinates from the volume's rendered bounds.
        /// </summary>
        public Vector3[] AxisXCoord = Array.Empty<Vector3>();
        public Vector3[] AxisYCoord = Array.Empty<Vector3>();
        public Vector3[] AxisZCoord = Array.Empty<Vector3>();

        public int NumberTimeSlices => WelveNixVolume?.Header?.NTimeSlices ?? 1;

        /// <summary>
        /// The (min, max) range the volume's material shows; the full range (0, 1) until one is set.
        /// </summary>
        public Vector2 VolumeThreshold
        {
            get
            {
                var material = GameObject == null ? null : GameObject.GetComponentInChildren<MeshRenderer>(true)?.sharedMaterial;
                return material != null && material.HasProperty("_MaxVal")
                    ? new Vector2(material.GetFloat("_MinVal"), material.GetFloat("_MaxVal"))
                    : Vector2.up;
            }
        }

        public void UpdateAxisCoordinates()
        {
            var renderer = GameObject.GetComponentInChildren<Renderer>();
            var bounds = renderer != null
                ? renderer.bounds
                : new Bounds(GameObject.transform.position, GameObject.transform.lossyScale);
            AxisXCoord = AxisCoordinates(bounds.min.x, bounds.size.x, DataShape[0], Vector3.right);
            AxisYCoord = AxisCoordinates(bounds.min.y, bounds.size.y, DataShape[1], Vector3.up);
            AxisZCoord = AxisCoordinates(bounds.min.z, bounds.size.z, DataShape[2], Vector3.forward);
        }

        private static Vector3[] AxisCoordinates(float min, float size, int count, Vector3 axis)
        {
            var coordinates = new Vector3[count];
            for (var i = 0; i < count; i++)
            {
                coordinates[i] = axis * (min + (i + 0.5f) * size / count);
            }

            return coordinates;
        }
    }
}
