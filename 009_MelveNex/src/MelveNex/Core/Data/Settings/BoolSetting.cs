/*
 * Holds one on/off setting, saved to JSON as Value. The base-type overrides cast their argument,
 * so passing a different setting type throws InvalidCastException.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BoolSetting : SettingBase
    {
        [JsonProperty] public bool Value;
        public void CopyValueFrom(BoolSetting other) => Value = other.Value;
        /// <summary>
        /// The cast lets collection code that only knows SettingBase reach the typed copy above.
        /// </summary>
        public override void CopyValueFrom(SettingBase other) => CopyValueFrom((BoolSetting)other);
        public bool ValueEquals(BoolSetting other) => Value.Equals(other.Value);
        public override bool ValueEquals(SettingBase other) => ValueEquals((BoolSetting)other);
        public override string ValueToString() => Value.ToString();
    }
}
