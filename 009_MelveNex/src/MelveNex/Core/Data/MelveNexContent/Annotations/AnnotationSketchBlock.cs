using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Updates;
using Newtonsoft.Json;
using UnityEngine;
using WelveNia.Container.Blocks;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// A free-hand 3D sketch: the strokes drawn, the pen used for the next stroke, and where the
    /// strokes' mesh is stored on the server.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationSketchBlock : AnnotationBaseBlock
    {
        /// <summary>
        /// Distance of the pen tip from the controller, shared by all sketches.
        /// </summary>
        public static float PenDistance { get; set; } = 0.1f;

        /// <summary>
        /// Whether strokes are cast onto the meshes under the cursor instead of drawn at the pen
        /// distance, shared by all sketches.
        /// </summary>
        public static bool CastToMesh { get; set; }

        public static Action<AnnotationSketchBlock> OnValuesChanged;

        public PenMode ActivePenMode = PenMode.Undefined;
        public Color PenColor = Color.white;
        public float PenSize { get; set; } = 0.01f;
        public readonly List<SketchPolyline> Polylines = new();

        [JsonProperty("is_active")] public bool IsActive { get; set; } = true;

        /// <summary>
        /// The strokes' ids, thicknesses and colours as saved (their points are in the mesh at
        /// MeshBlobPathWithoutExtension). Written from a copy, as the push serialises the block off
        /// the main thread while strokes are added; read by adding the strokes not held yet.
        /// </summary>
        [JsonProperty("polylines")]
        private SketchPolyline[] PolylinesStore
        {
            get => Polylines.ToArray();
            set => Polylines.AddRange(value.Where(saved => Polylines.All(polyline => polyline.Id != saved.Id)).ToList());
        }

        public Color SelectedColor
        {
            get => PenColor;
            set => PenColor = value;
        }

        public float SelectedThickness
        {
            get => PenSize;
            set => PenSize = value;
        }

        /// <summary>
        /// Blob path of the strokes' mesh, e.g. "sketches/annotation/42_7", without extension.
        /// </summary>
        public string MeshBlobPathWithoutExtension => $"sketches/{AnnotationId}_{WelveNixResourceId}";

        public SketchBlockControl Control => (SketchBlockControl)VisualElement;

        public AnnotationSketchBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) : base(baseBlockArgs, annotation)
        {
        }

        [JsonConstructor]
        private AnnotationSketchBlock()
        {
        }

        /// <summary>
        /// Shows the sketch's strokes; the change is queued and applied like any other.
        /// </summary>
        public void Show()
        {
            IsActive = true;
            NotifyBlockValuesChanged();
        }

        public void Hide()
        {
            IsActive = false;
            NotifyBlockValuesChanged();
        }

        /// <summary>
        /// Queues a change of the strokes for syncing and tells the listeners.
        /// </summary>
        public void NotifyBlockValuesChanged()
        {
            TrySetUpdateBuffer(UpdatesFactory.CreateUpdate(this));
            OnValuesChanged?.Invoke(this);
            OnBaseBlockChanged?.Invoke(this);
        }
    }
}
