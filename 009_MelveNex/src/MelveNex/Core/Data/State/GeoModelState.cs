/*
 * State for a geomodel content item. It serializes a StructuralFrame store and a GemPy input
 * schema store, both taken from the linked MelveNexGeoModel in the constructor and taken again in
 * UnityTransformsToSerializableObject. ApplyState raises the static OnStateChanged for
 * subscribers.
 */
using System;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.GeoModeling;
using MelveNex.Core.Data.GeoModeling.Schemas;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.State
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GeoModelState : BaseState
    {
        public static Action<GeoModelState> OnStateChanged;
        
        /// <summary>
        /// These stores are what gets serialized. The live values come from the linked
        /// MelveNexGeoModel.
        /// </summary>
        [JsonProperty("structural-frame")]
        public StructuralFrame StructuralFrameStore;

        [JsonProperty("gempy-input-schema")]
        public GemPyInputSchema GemPyInputSchemaStore;

        /// <summary>
        /// The cast throws if ThisContent is not a MelveNexGeoModel.
        /// </summary>
        private StructuralFrame StructuralFrame => ((MelveNexGeoModel)ThisContent).StructuralFrame;

        /// <summary>
        /// Like StructuralFrame, this needs ThisContent linked to a MelveNexGeoModel.
        /// </summary>
        private GemPyInputSchema GemPyInputSchema => ((MelveNexGeoModel)ThisContent).GemPyInputSchema;

        /// <summary>
        /// Not serialized; only the JsonProperty stores are.
        /// </summary>
        [JsonIgnore]
        public bool AutoUpdate = true;

        /// <summary>
        /// Used by Json.NET. ThisContent is null until linked, so the live schema and frame cannot
        /// be read before then.
        /// </summary>
        [JsonConstructor] 
        GeoModelState()
        {
        }

        public GeoModelState(MelveNexGeoModel melveNexGeoModel): base(melveNexGeoModel)
        {
            StructuralFrameStore = melveNexGeoModel.StructuralFrame;
            GemPyInputSchemaStore = melveNexGeoModel.GemPyInputSchema;
        }

        public void ApplyState()
        {
            OnStateChanged?.Invoke(this);
        }
        public override void UnityTransformsToSerializableObject()
        {
            // The schema first converts its Unity transforms. The stores are then reassigned from
            // the model, so they reflect the model's current objects.
            GemPyInputSchema.UnityTransformsToSerializableObject();
            StructuralFrameStore = StructuralFrame;
            GemPyInputSchemaStore = GemPyInputSchema;
        }
    }
}
