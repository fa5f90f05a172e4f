using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.Modifiers;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Server-side meta of a content: the modifiers that move its data (scaling, metadata) and its
    /// scene object (geo-location, height, pivot...). Stored by the content id.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ContentMeta
    {
        [JsonProperty("id")] public string WelveNixResourceId;
        [JsonProperty("project")] public string SpaceId;
        [JsonProperty("data_modifiers")] public List<ModifierBase> DataModifiers = new();
        [JsonProperty("game_objects_modifiers")] public List<ModifierBase> GameObjectsModifiers = new();
        [JsonProperty("pivot_modifier")] public ModifierPivot PivotModifier;

        [JsonConstructor]
        public ContentMeta()
        {
        }

        public ContentMeta(string welveNixResourceId, string spaceId)
        {
            WelveNixResourceId = welveNixResourceId;
            SpaceId = spaceId;
        }

        /// <summary>
        /// Copies the ids and the pivot, and the modifier lists into new lists.
        /// </summary>
        public ContentMeta(ContentMeta other)
        {
            WelveNixResourceId = other.WelveNixResourceId;
            SpaceId = other.SpaceId;
            DataModifiers = new List<ModifierBase>(other.DataModifiers ?? new List<ModifierBase>());
            GameObjectsModifiers = new List<ModifierBase>(other.GameObjectsModifiers ?? new List<ModifierBase>());
            PivotModifier = other.PivotModifier;
        }

        /// <summary>
        /// Metadata modifiers (such as the space scaling) act on the data; every other kind acts on
        /// the scene object. A modifier already held is not added twice.
        /// </summary>
        public void AddModifier(ModifierBase modifier)
        {
            if (modifier == null)
            {
                return;
            }

            var list = modifier.Type == ModifierType.Metadata ? DataModifiers : GameObjectsModifiers;
            if (!list.Contains(modifier))
            {
                list.Add(modifier);
            }
        }

        public void RemoveModifier(ModifierBase modifier)
        {
            DataModifiers.Remove(modifier);
            GameObjectsModifiers.Remove(modifier);
            if (PivotModifier == modifier)
            {
                PivotModifier = null;
            }
        }

        /// <summary>
        /// The applied scene-object modifiers as one: positions and rotations added up, scales
        /// multiplied per axis. With none it is the identity.
        /// </summary>
        public ModifierPivot GetCombinedGameObjectModifier()
        {
            var combined = new ModifierPivot { Name = "Combined", Type = ModifierType.GameObject };
            foreach (var modifier in GameObjectsModifiers.Where(modifier => modifier != null && modifier.IsApplied))
            {
                combined.Position += modifier.Position;
                combined.Rotation += modifier.Rotation;
                combined.scaleVector3 = Vector3.Scale(combined.scaleVector3, modifier.scaleVector3);
            }

            combined.scaleScalar = combined.scaleVector3.x;
            return combined;
        }
    }
}
