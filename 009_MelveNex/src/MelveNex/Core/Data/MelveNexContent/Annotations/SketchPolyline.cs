using MelveNex.Core.CustomCollections;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// One stroke of a sketch block: its control points, thickness and colour, and the tube mesh
    /// objects it is drawn with once spawned.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SketchPolyline
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("thickness")] public float Thickness;
        /// <summary>
        /// Not serialized directly; it is saved and loaded through ColorStore.
        /// </summary>
        public Color Color;
        public ObservableList<Vector3> ControlPoints = new();

        public AnnotationSketchBlock Sketch;
        public GameObject GameObject;
        public MeshFilter TubeMeshFilter;
        public MeshRenderer TubeMeshRenderer;
        public MeshCollider TubeMeshCollider;
        public MelveNexWorldInteractableData WorldInteractableData;

        /// <summary>
        /// True from when the stroke's scene object is made until it is erased.
        /// </summary>
        public bool IsSpawned;

        public SketchPolyline(int id, float thickness, Color color)
        {
            Id = id;
            Thickness = thickness;
            Color = color;
        }

        [JsonConstructor]
        private SketchPolyline()
        {
        }

        [JsonProperty("color")]
        private float[] ColorStore
        {
            get => new[] { Color.r, Color.g, Color.b, Color.a };
            set => Color = new Color(value[0], value[1], value[2], value[3]);
        }
    }
}
