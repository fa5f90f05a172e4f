/*
 * Declares the developer debugging flags and the long-press thresholds, and registers all six in
 * the base List. The List order is what collection-level copy and compare pair by position.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class DeveloperSettings : SettingsCollectionBase
    {
        [JsonProperty]
        public readonly BoolSetting DebugControls = new() { Label = "Control Debugging Enabled" };

        [JsonProperty]
        public readonly BoolSetting DebugTooltips = new() { Label = "Tooltip Debugging Enabled" };

        [JsonProperty]
        public readonly BoolSetting DebugLiquidpedia = new() { Label = "Liquidpedia Debugging Enabled" };

        [JsonProperty]
        public readonly BoolSetting DebugGUI = new() { Label = "GUI Debugging Enabled" };

        /// <summary>
        /// No Min or Max is set on either threshold, so any int is accepted. The defaults are 500
        /// for the time threshold and 10 for the range threshold.
        /// </summary>
        [JsonProperty]
        public readonly IntSetting LongPressTimeThresholdOnMs = 
            new() { Value = 500, Label = "Long Press Time Threshold [Milliseconds]" };

        [JsonProperty]
        public readonly IntSetting LongPressRangeThresholdOnPixels = 
            new() { Value = 10, Label = "Long Press Range Threshold [Pixels]" };

        /// <summary>
        /// The thresholds come last, after the four debug flags. Another DeveloperSettings pairs
        /// entries by this order.
        /// </summary>
        public DeveloperSettings() => List.AddRange(new SettingBase[]
        {
            DebugControls,
            DebugTooltips,
            DebugLiquidpedia,
            DebugGUI,
            LongPressTimeThresholdOnMs, 
            LongPressRangeThresholdOnPixels
        });
    }
}
