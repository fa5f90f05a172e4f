/*
 * Declares the collaboration settings with their defaults and labels, and registers them in the
 * base List. The List order is what the collection pairs by position when it copies or compares
 * values.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class CollabSettings : SettingsCollectionBase
    {
        /// <summary>
        /// Value 7 is set while Min and Max are still the integer extremes, so it is stored as is,
        /// and the later bounds of 1 and 90 leave it unchanged.
        /// </summary>
        [JsonProperty]
        public readonly IntSetting SharingLinkExpirationDays = 
            new() { Value = 7, Min = 1, Max = 90, Label = "Sharing Link Expiration Days" };

        [JsonProperty] 
        public readonly BoolSetting AutoCollab = 
            new() { Value=true , Label = "Automatic Collaboration" };

        /// <summary>
        /// No Value is given, so the microphone starts off as false.
        /// </summary>
        [JsonProperty]
        public readonly BoolSetting MicrophoneEnabled = new() { Label = "Microphone", };

        [JsonProperty]
        public readonly BoolSetting SpeakerEnabled = 
            new() { Value = true, Label = "Speaker",  };

        public CollabSettings() => List.AddRange(new SettingBase[]
        {
            SharingLinkExpirationDays,
            AutoCollab,
            MicrophoneEnabled,
            SpeakerEnabled,
        });
    }
}
