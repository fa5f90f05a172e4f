using System;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;
using WelveNia.Container.Blocks;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// A label pointing at a spot of the annotated content: a point and a label object, each with
    /// a size, an interactable and a stored local transform.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationCalloutBlock : AnnotationBaseBlock
    {
        public static Action<AnnotationCalloutBlock> OnValuesChanged;

        public GameObject Point;
        public GameObject Label;
        public GameObject PointPosition;
        public GameObject LabelPosition;
        public Transform PointLocalTransform;
        public Transform LabelLocalTransform;
        public MelveNexWorldInteractableData PointWorldInteractable;
        public MelveNexWorldInteractableData LabelWorldInteractable;

        [JsonProperty("point_size")] public float PointSize { get; set; } = 1f;
        [JsonProperty("label_size")] public float LabelSize { get; set; } = 1f;
        [JsonProperty("point_shape")] public CalloutBlockPointShape BlockPointShape;
        [JsonProperty("render")] public bool Render { get; set; } = true;

        /// <summary>
        /// Ten floats (position, rotation, scale) of the point, local to the annotated content.
        /// </summary>
        [JsonProperty("point_transform")] public float[] PointLocalTransformStore;
        [JsonProperty("label_transform")] public float[] LabelLocalTransformStore;

        public CalloutBlockControl Control => (CalloutBlockControl)VisualElement;

        /// <summary>
        /// The point's position in the space's own coordinates.
        /// </summary>
        public Vector3 ProjectRelativePointPosition => ProjectRelative(PointPosition);

        /// <summary>
        /// The label's position in the space's own coordinates.
        /// </summary>
        public Vector3 ProjectRelativeLabelPosition => ProjectRelative(LabelPosition);

        private Vector3 ProjectRelative(GameObject anchor)
            => anchor == null ? Vector3.zero : Annotation.Space.GameObject.transform.InverseTransformPoint(anchor.transform.position);

        public AnnotationCalloutBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) : base(baseBlockArgs, annotation)
        {
        }

        [JsonConstructor]
        private AnnotationCalloutBlock()
        {
        }

        public override void UnityTransformsToSerializableObject()
        {
            if (PointLocalTransform != null)
            {
                PointLocalTransformStore = GameObjectsUtilities.SerializableObjectFromLocalTransform(PointLocalTransform);
            }

            if (LabelLocalTransform != null)
            {
                LabelLocalTransformStore = GameObjectsUtilities.SerializableObjectFromLocalTransform(LabelLocalTransform);
            }

            TrySetUpdateBuffer(UpdatesFactory.CreateUpdateCalloutBlock(this));
            OnValuesChanged?.Invoke(this);
        }
    }
}
