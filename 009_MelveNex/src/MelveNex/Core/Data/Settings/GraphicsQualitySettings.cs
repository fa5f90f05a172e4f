/*
 * Holds the chosen baseline graphics quality as the only registered setting. A static table maps
 * each platform and baseline pair to an integer level index.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public class GraphicsQualitySettings : SettingsCollectionBase
    {
        /// <summary>
        /// Defaults to High on every platform.
        /// </summary>
        [JsonProperty]
        public readonly EnumSetting<BaselineGraphicsQuality> Baseline =
            new() { Value = BaselineGraphicsQuality.High, Label = "Baseline Graphics Quality" };

        public GraphicsQualitySettings() => List.Add(Baseline);

        /// <summary>
        /// The table is static, so it is shared by all instances and not written to JSON. Each
        /// platform owns three consecutive indices, from Low to High: Mobile uses 0 to 2, Desktop 3
        /// to 5 and XR 6 to 8. Desktop with Medium gives 4.
        /// </summary>
        public static readonly Dictionary<Platform, Dictionary<BaselineGraphicsQuality, int>> QualityLevelIndex =
            new()
            {
                {
                    Platform.Mobile,
                    new Dictionary<BaselineGraphicsQuality, int>
                    {
                        { BaselineGraphicsQuality.Low, 0 },
                        { BaselineGraphicsQuality.Medium, 1 },
                        { BaselineGraphicsQuality.High, 2 }
                    }
                },
                {
                    Platform.Desktop,
                    new Dictionary<BaselineGraphicsQuality, int>
                    {
                        { BaselineGraphicsQuality.Low, 3 },
                        { BaselineGraphicsQuality.Medium, 4 },
                        { BaselineGraphicsQuality.High, 5 }
                    }
                },
                {
                    Platform.XR,
                    new Dictionary<BaselineGraphicsQuality, int>
                    {
                        { BaselineGraphicsQuality.Low, 6 },
                        { BaselineGraphicsQuality.Medium, 7 },
                        { BaselineGraphicsQuality.High, 8 }
                    }
                }
            };
    }
}
