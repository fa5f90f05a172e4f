/*
 * Holds the one saved network setting, RememberMe, beside process-wide static values.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class NetworkSettings : SettingsCollectionBase
    {
        /// <summary>
        /// Static fields are neither saved to JSON nor registered in List.
        /// </summary>
        public static int Timeout = 60;

        [JsonProperty]
        public readonly BoolSetting RememberMe = new() { Label = "Remember User", Value = true };

        public NetworkSettings() => List.Add(RememberMe);

        public static int BigFileThresholdMb = 1;

        public static bool NewHashAlgorithm = true;
    }

}
