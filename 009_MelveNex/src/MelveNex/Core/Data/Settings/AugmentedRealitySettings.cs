/*
 * Augmented reality settings collection holding a single occlusion mode enum setting, registered
 * in List so AllSettings includes it.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class AugmentedRealitySettings : SettingsCollectionBase
    {
        [JsonProperty]
        public EnumSetting<OcclusionMode> OcclusionMode = new()
        {
            Label = "Occlusion Mode"
        }; 

        public AugmentedRealitySettings()
        {
            List.Add(OcclusionMode);
        }
    }
}
