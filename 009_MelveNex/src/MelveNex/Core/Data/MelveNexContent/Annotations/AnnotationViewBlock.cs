/*
 * Stores a camera pose for an annotation block as a float array that round-trips through JSON.
 * UnityTransformsToSerializableObject copies the camera's local transform into the array before
 * saving, and RebuildBlock writes it back after loading, then shows the block name in its control.
 */
using MelveNex.Core.PrimalRoutines;
using WelveNia.Container.Blocks;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// Opt-in serialization writes only the two JsonProperty fields, so the camera object,
    /// thumbnail texture and project state id are not saved.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class AnnotationViewBlock : AnnotationBaseBlock
    {
        public GameObject CameraGameObjectAsProjectChild;
        [JsonProperty("camera_transform")]
        public float[] CameraProjectRelativeTransformStore;

        [JsonProperty("thumbnail-id")]
        public string ThumbnailId;
        public Texture2D Thumbnail;
        public string ProjectStateId;

        public override void UnityTransformsToSerializableObject()
        {
            CameraProjectRelativeTransformStore =
                GameObjectsUtilities.SerializableObjectFromLocalTransform(CameraGameObjectAsProjectChild.transform);
        }

        public override void RebuildBlock()
        {
            // A missing array, such as from JSON without camera_transform, leaves the camera where
            // it is.
            if (CameraProjectRelativeTransformStore != null)
                GameObjectsUtilities.SetTransformFromSerializedObject(CameraGameObjectAsProjectChild.transform,
                    CameraProjectRelativeTransformStore);

            RebuildGUI();
        }

        public override void RebuildGUI()
        {
            // A block without a control has no text to update.
            if (VisualElement == null)
                return;

            ((ViewBlockControl)(object)VisualElement).BlockName.TextFieldElement.value = Name;
        }

        //empty constructor required for deserialisation
        [JsonConstructor]
        private AnnotationViewBlock() {}

        public AnnotationViewBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation) : base(baseBlockArgs,
            annotation) { }
    }
}
