/*
 * Holds a video block of an annotation; only its url is declared here for JSON, as video_url. The
 * public constructor fills the base fields from its args, adds the block to AllInstances and
 * registers it with its annotation. The private JSON constructor does none of this, so a
 * deserialized block is in neither.
 */
using MelveNex.Core.Data.MelveNexContent.Blocks;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    /// <summary>
    /// A video in an annotation, given by its url.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationVideoBlock : AnnotationBaseBlock
    {
        [JsonProperty("video_url")] public string VideoUrl = "";

        public AnnotationVideoBlock(BaseBlockArgs baseBlockArgs, MelveNexAnnotation annotation)
        {
            BlockType = baseBlockArgs.BlockType;
            IsNew = baseBlockArgs.IsNew;
            DataContainerId = baseBlockArgs.DataContainerId ?? $"{MelveNex.Core.PrimalRoutines.Random.SystemRandom.Next()}";
            Address = $"{BlockType}/{WelveNixResourceId}";
            AllInstances.Add(this);
            Annotation = annotation;
            annotation.AddBlockToAnnotation(this);
        }

        [JsonConstructor]
        private AnnotationVideoBlock()
        {
        }
    }
}
