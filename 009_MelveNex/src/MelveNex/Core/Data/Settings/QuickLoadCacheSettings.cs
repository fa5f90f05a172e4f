/*
 * Holds the quick-load cache size limit, chosen from a fixed list of sizes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class QuickLoadCacheSettings : SettingsCollectionBase
    {
        [JsonProperty]
        public readonly ListRestrictedSetting<int> AutoCacheMaxSizeInGigaBytes = 
        new(new List<int>{0, 8, 16, 32, 64, 128, 256, 512, 1024})
        {
            // 8 is in the allowed list. Any value outside it would be refused.
            Value = 8,
            Label = "Quick-Load Cache Size [GB]",
        };

        public QuickLoadCacheSettings() => List.Add(AutoCacheMaxSizeInGigaBytes);
    }
}
