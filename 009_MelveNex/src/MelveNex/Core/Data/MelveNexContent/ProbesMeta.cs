using Newtonsoft.Json;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Server meta of a probe: its id, title, the content it is attached to and its block
    /// addresses (e.g. "Gps/42").
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ProbesMeta : BlockClassMeta
    {
    }
}
