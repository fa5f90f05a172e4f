/*
 * Keeps an ordered List of one section's settings and copies or compares two sections position by
 * position. Pairing by index means both sides must register the same setting types in the same
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SettingsCollectionBase
    {
        /// <summary>
        /// JsonIgnore keeps the list out of JSON. The settings themselves are saved through their
        /// own fields.
        /// </summary>
        [JsonIgnore] public readonly List<SettingBase> List = new();

        /// <summary>
        /// Values flow from other into this instance.
        /// </summary>
        public void CopyValuesFrom(SettingsCollectionBase other)
        {
            // The early return skips the walk when every pair already matches.
            if (ValuesEqual(other)) 
                return;

            // Despite the names, thisSetting comes from other.List and otherSetting from this
            // List. Zip stops at the shorter list, and a pair of different types throws
            // InvalidCastException on the cast.
            foreach ((SettingBase thisSetting, SettingBase otherSetting) in 
                other.List.Zip(List, (a, b) => (a, b)))
            {
                // Only pairs that differ are copied, and each copy goes through this setting's own
                // validation.
                if (!otherSetting.ValueEquals(thisSetting))
                    otherSetting.CopyValueFrom(thisSetting);
            }
        }

        /// <summary>
        /// True when every pair matches by position. Extra entries in the longer list are ignored.
        /// </summary>
        public bool ValuesEqual(SettingsCollectionBase other)
        {
            foreach ((SettingBase thisSetting, SettingBase otherSetting) in 
                other.List.Zip(List, (a, b) => (a, b)))
            {
                if (!otherSetting.ValueEquals(thisSetting))
                    return false;
            }
            return true;
        }
    }
}
