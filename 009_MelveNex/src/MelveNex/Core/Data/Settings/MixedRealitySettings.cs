/*
 * Declares the XR controller vibration settings and a GUI overlay flag, and registers the three in
 * the base List.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class MixedRealitySettings : SettingsCollectionBase
    {
        /// <summary>
        /// Min and Max are set before Value, so 0.2 is checked against the range 0 to 1.
        /// </summary>
        [JsonProperty]
        public readonly FloatSetting ControllerVibrationIntensity = 
            new() { Min = 0f, Max = 1f, Value = 0.2f, Label = "XR Controller Vibration Intensity" };

        [JsonProperty]
        public readonly IntSetting ControllerVibrationTimeInMilliseconds = 
            new() { Min = 0, Max = 1000, Value = 10, Label = "XR Controller Vibration Time [ms]" };

        /// <summary>
        /// No Label is given, so this setting keeps the default label from SettingBase.
        /// </summary>
        [JsonProperty]
        public readonly BoolSetting AllowGUIOverlayMode = new() { Value = false };

        public MixedRealitySettings() => List.AddRange(new SettingBase[]
        {
            ControllerVibrationIntensity,
            ControllerVibrationTimeInMilliseconds,
            AllowGUIOverlayMode
        });
    }
}
