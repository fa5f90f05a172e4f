/*
 * Declares the display settings. Two are bounded integers and two are picked from fixed lists, and
 * the constructor registers all four in the base List.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class DisplaySettings : SettingsCollectionBase
    {
        /// <summary>
        /// Initializers run in the written order. Min 1 is above the current 0, so Value becomes 1
        /// with a logged warning, then Value 4 is set, then Max 7.
        /// </summary>
        [JsonProperty]
        public readonly IntSetting GUIScale = new()
        {
            Min = 1,
            Value = 4,
            Max = 7,
            Label = "UI Display Size"
        };

        /// <summary>
        /// The default depends on the platform when the object is built: 106 on mobile and 120
        /// everywhere else.
        /// </summary>
        [JsonProperty]
        public readonly IntSetting GUIReferenceDPI = new()
        {
            Value = AppConfig.Platform == Platform.Mobile ? 106 : 120,
            Label = "GUI Reference DPI",
        };

        [JsonProperty]
        public readonly ListRestrictedSetting<int> TargetFrameRate = new(new List<int> { 30, 60, 90, 120 })
        {
            // The constructor argument fills PossibleValues before this initializer runs, so 60
            // passes the membership check.
            Value = 60,
            Label = "Target Frame Rate",
        };

        [JsonProperty]
        public readonly ListRestrictedSetting<int> VSyncPasses = new(new List<int> { 0, 1, 2, 3, 4 })
        {
            // 0 is in the allowed list, so it is accepted.
            Value = 0,
            Label = "VSync Pass Count",
        };

        public DisplaySettings() => List.AddRange(new SettingBase[]
        {
            GUIScale,
            GUIReferenceDPI,
            TargetFrameRate,
            VSyncPasses,
        });
    }
}
