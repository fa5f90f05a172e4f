using MelveNex.Core.CustomCollections;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// One stroke of a sketch block: its control points, thickness and colour, and the tube mesh
    /// objects it is drawn with once spawned.
    /// </summary>
    public class SketchPolyline
    {
        public int Id;
        public float Thickness;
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
    }
}
