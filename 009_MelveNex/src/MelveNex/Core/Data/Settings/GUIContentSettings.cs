/*
 * Declares the settings for what the interface shows: the last transform gizmo, the mode flags,
 * whether pop-ups and tooltips appear, and the on-screen indicators. Several defaults depend on
 * AppConfig.Platform when the object is built. The constructor then chooses the gizmo and
 * registers every setting in the base List. That List order, which differs from the field order,
 * is what collection copy and compare pair by position.
 */
using Newtonsoft.Json;

namespace MelveNex.Core.Data.Settings
{
    public class GUIContentSettings : SettingsCollectionBase
    {
        /// <summary>
        /// No Value is given here, so the enum's default holds until the constructor body assigns
        /// one.
        /// </summary>
        [JsonProperty]
        public readonly EnumSetting<TransformGizmoType> LastSelectedTransformGizmo = new() { Label = "Transform Gizmo Type" };

        [JsonProperty]
        public readonly BoolSetting ShowPerformanceMonitor = new() { Label = "Performance Monitor Enabled" };

        [JsonProperty]
        public readonly BoolSetting DeveloperMode = new() { Label = "Developer Mode Enabled" };

        [JsonProperty]
        public readonly BoolSetting PreviewMode = new() { Label = "Preview Mode Enabled" };

        /// <summary>
        /// The pop-up and tooltip flags default to true, unlike the mode flags above.
        /// </summary>
        [JsonProperty]
        public readonly BoolSetting ShowPopUpRestoreSession = new() { Label = "Show Restore Session Pop-Up", Value = true };

        [JsonProperty]
        public readonly BoolSetting ShowPopUpWelcome = new() { Label = "Show Welcome Pop-Up", Value = true };

        [JsonProperty]
        public readonly BoolSetting ShowPopUpPublicLink = new() { Label = "Show Public Link Pop-Up", Value = true };

        [JsonProperty]
        public readonly BoolSetting ShowPopUpOneSidedMesh = new() { Label = "Show One-Sided Mesh Pop-Up", Value = true };

        [JsonProperty]
        public readonly BoolSetting ShowTooltips = new() { Label = "Show Tooltips", Value = true };

        /// <summary>
        /// True on every platform except XR.
        /// </summary>
        [JsonProperty]
        public readonly BoolSetting ShowSelectorIndicator = new() 
        { 
           Label = "Show Selector Indicator", 
           Value = AppConfig.Platform != Platform.XR
        };

        /// <summary>
        /// True only on mobile.
        /// </summary>
        [JsonProperty]
        public readonly BoolSetting ShowDistanceIndicator = new()
        {
            Label = "Show Distance Indicator",
            Value = AppConfig.Platform == Platform.Mobile
        };

        public GUIContentSettings()
        {
            // This runs after all the field initializers: Rotate on desktop, Translate on every
            // other platform.
            LastSelectedTransformGizmo.Value = AppConfig.Platform == Platform.Desktop ?
                TransformGizmoType.Rotate : TransformGizmoType.Translate;

            // Welcome comes before RestoreSession here, which is the reverse of their field order.
            List.AddRange(new SettingBase[]
            {
                LastSelectedTransformGizmo,
                ShowPerformanceMonitor,
                DeveloperMode,
                PreviewMode,
                ShowPopUpWelcome,
                ShowPopUpRestoreSession,
                ShowPopUpPublicLink,
                ShowPopUpOneSidedMesh,
                ShowTooltips,
                ShowSelectorIndicator,
                ShowDistanceIndicator
            });
        }
    }
}
