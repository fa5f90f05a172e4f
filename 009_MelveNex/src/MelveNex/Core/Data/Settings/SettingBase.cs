/*
 * Defines the base for a single typed setting. Subclasses implement copy, compare and text output,
 * and the JSON output is produced by SettingsSerializer.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SettingBase
    {
        /// <summary>
        /// Without JsonProperty under opt-in serialization, the label is never saved. It comes only
        /// from the initializers.
        /// </summary>
        public string Label = "Default Setting Label";

        public abstract void CopyValueFrom(SettingBase setting);
        public abstract bool ValueEquals(SettingBase setting);
        public abstract string ValueToString();

        public string ToJsonString(Formatting formatting = Formatting.Indented) => 
            SettingsSerializer.ToJsonString(this, formatting);
    }
}
