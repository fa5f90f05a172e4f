/*
 * JSON payload for DXF import; the keys id, project and owner_id map onto differently named
 * fields.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.ImportingParametersSchema
{
    public class ImportDXFParams
    {
        [JsonProperty("id")] public string FileName;
        [JsonProperty("project")] public string SpaceId;
        [JsonProperty("owner_id")] public string OwnerId;
    }
}
