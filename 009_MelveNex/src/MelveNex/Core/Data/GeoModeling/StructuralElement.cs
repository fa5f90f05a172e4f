using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.GeoModeling
{
    /// <summary>
    /// One surface of a geo model (a horizon or fault plane): its id, group, colour, the input
    /// points that define it and the mesh GemPy computed for it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StructuralElement
    {
        /// <summary>
        /// Raised when a surface switches between wireframe and solid drawing.
        /// </summary>
        public static Action<StructuralElement, bool> OnWireframeSurfaceChanged;

        [JsonProperty("id")] public int Id;
        [JsonProperty("id_in_group")] public int IdInGroup;
        [JsonProperty("name")] public string Name;

        public readonly MelveNexGeoModel LinkedGeoModel;
        public readonly StructuralGroup StructuralGroup;
        public readonly InterpolationInput InterpolationInputPerElement = new();

        /// <summary>
        /// Template for dragging new surface points and orientations of this element.
        /// </summary>
        public readonly Object3D Object3D;

        public MelveNexStaticMeshData StaticMeshData;
        public Material WireframeMaterial;
        public Material GeoModelingBaseMaterial;

        /// <summary>
        /// The element's row in the geo model inspector, once shown.
        /// </summary>
        public object StructureElementControl;

        private Color _color;
        private bool _wireframeSurface = true;

        [JsonProperty("group_id")] public int GroupId => StructuralGroup?.Id ?? 0;

        [JsonProperty("color")]
        public float[] ColorStore
        {
            get => new[] { _color.r, _color.g, _color.b, _color.a };
            set => Color = new Color(value[0], value[1], value[2], value.Length > 3 ? value[3] : 1f);
        }

        /// <summary>
        /// Also colours the drag template and the computed mesh.
        /// </summary>
        public Color Color
        {
            get => _color;
            set
            {
                _color = value;
                Object3D.Color = value;
                if (StaticMeshData?.MeshState != null)
                {
                    StaticMeshData.MainColor = value;
                }
            }
        }

        public bool WireframeSurface
        {
            get => _wireframeSurface;
            set
            {
                if (_wireframeSurface == value)
                {
                    return;
                }

                _wireframeSurface = value;
                OnWireframeSurfaceChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// A stored element, read back with only its ids, name and colour (held by its own drag template).
        /// </summary>
        [JsonConstructor]
        private StructuralElement()
        {
            Object3D = new Object3D(Object3DType.StructuralElement);
        }

        public StructuralElement(MelveNexGeoModel linkedGeoModel, StructuralGroup structuralGroup, int id, int idInGroup,
            string name, Color color)
        {
            LinkedGeoModel = linkedGeoModel;
            StructuralGroup = structuralGroup;
            Id = id;
            IdInGroup = idInGroup;
            Name = name;
            Object3D = new Object3D(Object3DType.StructuralElement, linkedGeoModel, id, color);
            _color = color;
        }
    }
}
