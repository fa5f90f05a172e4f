/*
 * Probe state that serializes only its transform as floats. GameObjectTransform is a plain field
 * that callers must assign before UnityTransformsToSerializableObject runs.
 */
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.PrimalRoutines;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.State
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ProbeState : BaseState
    {
        public Transform GameObjectTransform;
        [JsonProperty("game_object_transform")]
        public float[] GameObjectTransformStore;

        public ProbeState(MelveNexContentBase melveNexContent, DataHasher dataHasher) : base(melveNexContent)
        {
        }

        // JsonConstructor
        [JsonConstructor]
        ProbeState()
        {
        }

        public override void UnityTransformsToSerializableObject()
        {
            // Writes the store directly, with no update buffer or event.
            GameObjectTransformStore = GameObjectsUtilities.SerializableObjectFromLocalTransform(GameObjectTransform);
        }
    }
}
