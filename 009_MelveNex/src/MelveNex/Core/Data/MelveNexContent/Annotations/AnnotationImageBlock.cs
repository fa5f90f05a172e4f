using MelveNex.Core.Data.MelveNexContent.Blocks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// A picture in an annotation: a local path or url until uploaded, then the blob file name.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationImageBlock : AnnotationBaseBlock
    {
        [JsonProperty("image_path")] public string ImagePath = "";
        [JsonProperty("is_uploaded")] public bool IsUploaded;
        public Texture2D Texture;

        /// <summary>
        /// Built with its image panel (the binding casts the block's element to it), then added to
        /// the annotation like the other blocks.
        /// </summary>
        public AnnotationImageBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation)
        {
            BlockType = baseBlockArgs.BlockType;
            IsNew = baseBlockArgs.IsNew;
            DataContainerId = baseBlockArgs.DataContainerId ?? $"{MelveNex.Core.PrimalRoutines.Random.SystemRandom.Next()}";
            _name = baseBlockArgs.BlockName ?? MelveNex.Core.PrimalRoutines.Random.GetRandomAnimalName() ?? "";
            Address = $"{BlockType}/{WelveNixResourceId}";
            VisualElement = new WelveNia.Container.Blocks.ImageBlockControl();
            AllInstances.Add(this);
            Annotation = annotation;
            _order = annotation.Blocks.Count;
            annotation.AddBlockToAnnotation(this);
        }

        [JsonConstructor]
        private AnnotationImageBlock()
        {
        }

        /// <summary>
        /// Hides the path field once the picture is uploaded and the path is a blob name.
        /// </summary>
        public void HidePathField()
        {
            var pathField = VisualElement?.Q<VisualElement>("explorer-field");
            if (pathField != null)
            {
                pathField.style.display = DisplayStyle.None;
            }
        }
    }
}
