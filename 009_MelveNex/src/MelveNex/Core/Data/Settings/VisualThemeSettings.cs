/*
 * Builds the visual settings with defaults that depend on AppConfig.Platform. Each setting first
 * gets a generic default. A second switch then fills the camera background's allowed values and
 * sets its value and the floor per platform. Finally, all four settings are added to the List
 * inherited from SettingsCollectionBase. Platform.None and any unlisted platform throw, so the
 * constructor succeeds only on desktop, mobile, XR and standalone server.
 */
using MelveNex.Core.PrimalAppState;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class VisualThemeSettings : SettingsCollectionBase
    {
        /// <summary>
        /// Static, so shared by every instance; with no JsonProperty, both values are left out of
        /// saved settings.
        /// </summary>
        public static int MaxVertexCountToAlwaysOutlineMesh = 100_000;
        public static float MaxVertexToCellRatioForMeshOutline = 0.24f;

        [JsonProperty] public readonly EnumSetting<SelectionHighlightMode> SelectionHighlightMode;
        [JsonProperty] public readonly EnumSetting<ColorTheme> ColorTheme;
        [JsonProperty] public readonly EnumSetting<Floor> Floor;
        [JsonProperty] public readonly ListRestrictedSetting<CameraBackground> CameraBackground;

        public VisualThemeSettings()
        {
            // Desktop and mobile get an outline drawn on top, XR a plain outline, and the server
            // none. Platform.None throws NotImplementedException here, before reaching the later
            // switch.
            SelectionHighlightMode = new EnumSetting<SelectionHighlightMode>
            {
                Value = AppConfig.Platform switch
                {
                    Platform.Desktop => MelveNex.Core.Data.Settings.SelectionHighlightMode.OutlineOnTop,
                    Platform.Mobile => MelveNex.Core.Data.Settings.SelectionHighlightMode.OutlineOnTop,
                    Platform.XR => MelveNex.Core.Data.Settings.SelectionHighlightMode.Outline,
                    Platform.StandaloneServer => MelveNex.Core.Data.Settings.SelectionHighlightMode.Nothing,
                    _ => throw new System.NotImplementedException()
                },
                Label = "Selection Highlighting Mode"
            };

            ColorTheme = new EnumSetting<ColorTheme>
            {
                Value = MelveNex.Core.Data.Settings.ColorTheme.Dark,
                Label = "Color Theme"
            };

            Floor = new EnumSetting<Floor>
            {
                Value = MelveNex.Core.Data.Settings.Floor.GridLinesTransparent,
                Label = "Virtual Floor"
            };

            // Starts with no allowed values; the platform switch below adds them.
            CameraBackground = new ListRestrictedSetting<CameraBackground>(new System.Collections.Generic.List<CameraBackground>{})
            {
                Label = "Camera Background"
            };

            // Runs after the generic defaults, so the floor and background chosen here replace
            // them. In each branch, the allowed values are added before Value is set. Only mobile
            // and XR offer Passthrough, and both default to it.
            switch (AppConfig.Platform)
            {
                case Platform.Desktop:
                    CameraBackground.PossibleValues.AddRange(new System.Collections.Generic.List<CameraBackground>
                        {MelveNex.Core.Data.Settings.CameraBackground.SolidColor, MelveNex.Core.Data.Settings.CameraBackground.Skybox, MelveNex.Core.Data.Settings.CameraBackground.SkyboxWithMountains});
                    CameraBackground.Value = MelveNex.Core.Data.Settings.CameraBackground.SkyboxWithMountains;
                    Floor.Value = MelveNex.Core.Data.Settings.Floor.GridCheckers;
                    break;
                case Platform.Mobile:
                case Platform.XR:
                    CameraBackground.PossibleValues.AddRange(new System.Collections.Generic.List<CameraBackground>
                        {MelveNex.Core.Data.Settings.CameraBackground.SolidColor, MelveNex.Core.Data.Settings.CameraBackground.Skybox, MelveNex.Core.Data.Settings.CameraBackground.SkyboxWithMountains, MelveNex.Core.Data.Settings.CameraBackground.Passthrough});
                    CameraBackground.Value = MelveNex.Core.Data.Settings.CameraBackground.Passthrough;
                    Floor.Value = MelveNex.Core.Data.Settings.Floor.None;
                    break;
                case Platform.StandaloneServer:
                    CameraBackground.PossibleValues.AddRange(new System.Collections.Generic.List<CameraBackground>
                        {MelveNex.Core.Data.Settings.CameraBackground.SolidColor});
                    CameraBackground.Value = MelveNex.Core.Data.Settings.CameraBackground.SolidColor;
                    Floor.Value = MelveNex.Core.Data.Settings.Floor.None;
                    break;
                case Platform.None:
                    throw new System.ArgumentOutOfRangeException();
                default:
                    throw new System.NotImplementedException();
            }
            
            // Added in this order only after every value above is final.
            List.AddRange(new System.Collections.Generic.List<SettingBase>
            {
                SelectionHighlightMode,
                ColorTheme,
                Floor,
                CameraBackground
            });
        }
    }
}
