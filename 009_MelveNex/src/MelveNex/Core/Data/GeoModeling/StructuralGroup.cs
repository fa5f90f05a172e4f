using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.GeoModeling
{
    /// <summary>
    /// A group of structural elements of a geo model interpolated together (a stack or a fault);
    /// its id is the series number GemPy gets.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StructuralGroup
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("name")] public string Name;
        public readonly MelveNexGeoModel LinkedGeoModel;

        /// <summary>
        /// Takes the next free id among the model's groups.
        /// </summary>
        public StructuralGroup(MelveNexGeoModel geoModel)
        {
            LinkedGeoModel = geoModel;
            Id = geoModel?.StructuralFrame?.StructuralGroups.Count ?? 0;
            Name = $"{GetType().Name} {Id}";
        }
    }
}
