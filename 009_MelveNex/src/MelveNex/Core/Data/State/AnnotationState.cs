/*
 * Holds the persisted state of an annotation, built either from its content object or by Json.NET
 * through the private parameterless constructor, with only opted-in members serialized and no
 * Unity transforms to convert.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.State
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AnnotationState : BaseState
    {
        [JsonProperty("state_type")]
        public const string StateType = nameof(AnnotationState);
        public AnnotationState(MelveNexContent.MelveNexContentBase melveNexContent, DataHasher dataHasher) : base(melveNexContent)
        {
        }

        [JsonConstructor]
        private AnnotationState(): base()
        {
            
        }

        public override void UnityTransformsToSerializableObject() { }
    }
}
