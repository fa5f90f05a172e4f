/*
 * Gathers every settings collection into one object. The constructor registers the collections in
 * a fixed order in SettingsCollectionsList and flattens each collection's List into SettingsList.
 * CopyValuesFrom and ValuesEqual pair two instances' collections by position, which works because
 * every instance is built by this same constructor. ToJsonString hands the whole object to
 * SettingsSerializer.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class AllSettings
    {
        public readonly AugmentedRealitySettings AugmentedReality = new();
        public readonly CameraSettings Camera = new();
        public readonly MixedRealitySettings MixedReality = new();
        public readonly DeveloperSettings Dev = new();
        public readonly DisplaySettings Display = new();
        public readonly GUIContentSettings GUIContent = new();
        public readonly GraphicsQualitySettings GraphicsQuality = new();
        public readonly NetworkSettings Network = new();
        public readonly QuickLoadCacheSettings QuickLoadCache = new();
        public readonly VisualThemeSettings VisualTheme = new();
        public readonly CollabSettings Collab = new();
        
        /// <summary>
        /// Both lists only index the collection objects already held by the fields above, so they
        /// are excluded from the JSON.
        /// </summary>
        [JsonIgnore]
        public readonly List<SettingsCollectionBase> SettingsCollectionsList = new();
        [JsonIgnore]
        public readonly List<SettingBase> SettingsList = new();
        
        public AllSettings()
        {
            // This list order, not the field order, decides how collections are paired by position
            // in CopyValuesFrom and ValuesEqual. Here GraphicsQuality comes before GUIContent.
            SettingsCollectionsList.AddRange(new SettingsCollectionBase[]
            {
                AugmentedReality,
                Camera,
                MixedReality,
                Dev,
                Display,
                GraphicsQuality,
                GUIContent,
                Network,
                QuickLoadCache,
                VisualTheme,
                Collab
            });
            // SettingsList is filled once here, so a setting added to a collection's List after
            // construction does not appear in it.
            foreach (SettingsCollectionBase settingsCollection in SettingsCollectionsList)
            {
                SettingsList.AddRange(settingsCollection.List);
            }
        }

        public void CopyValuesFrom(AllSettings other)
        {
            // When every collection already matches, no per-collection copy runs at all.
            if (ValuesEqual(other))
            {
                return;
            }
            // Zip stops at the shorter list, but both instances hold the same eleven collections
            // in the same order, so each pair is a matching type.
            foreach (var (otherCollection, thisCollection) in other.SettingsCollectionsList.Zip(SettingsCollectionsList,
                         (a, b) => (a, b)))
            {
                thisCollection.CopyValuesFrom(otherCollection);
            }
        }

        public bool ValuesEqual(AllSettings other)
        {
            // Returns false at the first pair of collections that differ and true only when all
            // eleven pairs match. A null other throws when its list is read.
            foreach (var (otherCollection, thisCollection) in other.SettingsCollectionsList.Zip(SettingsCollectionsList,
                         (a, b) => (a, b)))
            {
                if (!thisCollection.ValuesEqual(otherCollection))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Defaults to indented output.
        /// </summary>
        public string ToJsonString(Formatting formatting = Formatting.Indented)
        {
            return SettingsSerializer.ToJsonString(this, formatting);
        }
    }
}
