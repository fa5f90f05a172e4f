using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.GeoModeling
{
    /// <summary>
    /// The structure of a geo model: its groups (stacks, faults) and the structural elements
    /// (surfaces), numbered in the order GemPy gets them.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StructuralFrame
    {
        private static readonly Color[] DefaultColors =
        {
            new Color(0.85f, 0.55f, 0.25f), new Color(0.35f, 0.65f, 0.35f), new Color(0.3f, 0.5f, 0.85f),
            new Color(0.8f, 0.3f, 0.35f), new Color(0.6f, 0.45f, 0.75f), new Color(0.9f, 0.8f, 0.3f)
        };

        public readonly MelveNexGeoModel LinkedGeoModel;

        [JsonProperty("structural_groups")] public readonly List<StructuralGroup> StructuralGroups = new();
        [JsonProperty("structural_features")] public readonly List<StructuralElement> StructuralFeatures = new();

        /// <summary>
        /// A new model starts with one stack holding one surface.
        /// </summary>
        public StructuralFrame(MelveNexGeoModel geoModel)
        {
            LinkedGeoModel = geoModel;
            var stack = new Stack(geoModel);
            StructuralGroups.Add(stack);
            AddStructuralElement(stack);
        }

        /// <summary>
        /// A stored frame, read back with only its groups and elements.
        /// </summary>
        [JsonConstructor]
        private StructuralFrame()
        {
        }

        /// <summary>
        /// Adds a surface to the group, numbered after the last one, with the next default
        /// colour.
        /// </summary>
        public StructuralElement AddStructuralElement(StructuralGroup group, string name = null)
        {
            var id = StructuralFeatures.Count;
            var idInGroup = StructuralFeatures.FindAll(element => element.StructuralGroup == group).Count;
            var element = new StructuralElement(LinkedGeoModel, group, id, idInGroup, name ?? $"Surface {id + 1}",
                DefaultColors[id % DefaultColors.Length]);
            StructuralFeatures.Add(element);
            return element;
        }
    }
}
