/*
 * Connects the UI Toolkit settings controls to one shared AllSettings instance, GUIBoundSettings,
 * which the rest of the settings UI edits, compares with the applied settings and applies. Bind
 * runs once at startup. It attaches each control to its setting, hooks the multiplayer callback
 * that switches auto collab off, and starts a per-frame check that shows the current screen
 * resolution. AutoApplyGUIBoundSettingsChanges is the switch that SettingsUIActions.AutoApply
 * reads before applying edits made through these controls.
 */
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.UI.Settings
{
    public static class SettingsControlBindings
    {
        /// <summary>
        /// The object every control is bound to. Load, cancel and reset copy values into it with
        /// CopyValuesFrom rather than replacing it, so the bindings made once in Bind stay attached
        /// to the live values.
        /// </summary>
        public static readonly AllSettings GUIBoundSettings = new();

        /// <summary>
        /// False until SettingsUISetup.FirstFrame sets it after loading and binding, so AutoApply
        /// does nothing before then.
        /// </summary>
        public static bool AutoApplyGUIBoundSettingsChanges;

        private static AllSettings Settings => GUIBoundSettings;

        /// <summary>
        /// Called once from SettingsUISetup.FirstFrame, after saved settings have been loaded into
        /// GUIBoundSettings.
        /// </summary>
        public static void Bind()
        {
            TwoWaySettingsBindings();
            ExtraOneWayBindings();
        }

        private static void TwoWaySettingsBindings()
        {
            UIToolkitElements.RememberAccount.Bind(Settings.Network.RememberMe);
            UIToolkitElements.SettingsARCameraEnabledControl.Bind(Settings.Camera.ARCamera);
            UIToolkitElements.SettingsArOcclusionModeDropdown.Bind(Settings.AugmentedReality.OcclusionMode);
            UIToolkitElements.SettingsAutoCacheSizeLimitDropdown.Bind(Settings.QuickLoadCache.AutoCacheMaxSizeInGigaBytes);
            UIToolkitElements.SettingsCameraMoveSpeedSlider.Bind(Settings.Camera.MoveSpeed);
            UIToolkitElements.SettingsCameraLookSpeedSlider.Bind(Settings.Camera.LookSpeed);
            UIToolkitElements.SettingsCameraZoomSpeedSlider.Bind(Settings.Camera.ZoomSpeed);
            UIToolkitElements.SettingsDisplayTargetFrameRateDropdown.Bind(Settings.Display.TargetFrameRate);
            UIToolkitElements.SettingsDisplayVSyncPassesDropdown.Bind(Settings.Display.VSyncPasses);
            UIToolkitElements.SettingsBaselineGraphicsQualityDropdown.Bind(Settings.GraphicsQuality.Baseline);
            UIToolkitElements.SettingsGUIScaleControl.Bind(Settings.Display.GUIScale);
            UIToolkitElements.SettingsGUIReferenceDPISlider.Bind(Settings.Display.GUIReferenceDPI);

            // Local alias only, the same object as Settings.GUIContent, to shorten the lines that
            // follow.
            GUIContentSettings guiContentSettings = Settings.GUIContent;

            UIToolkitElements.SettingsPerformanceMonitorEnabledToggle.Bind(guiContentSettings.ShowPerformanceMonitor);
            UIToolkitElements.SettingsDeveloperModeEnabledCheckbox.Bind(guiContentSettings.DeveloperMode);
            UIToolkitElements.SettingsPreviewModeEnabledCheckbox.Bind(guiContentSettings.PreviewMode);
            UIToolkitElements.SettingsPopUpWelcomeEnabledToggle.Bind(guiContentSettings.ShowPopUpWelcome);
            UIToolkitElements.SettingsPopUpRestoreSessionEnabledToggle.Bind(guiContentSettings.ShowPopUpRestoreSession);
            UIToolkitElements.SettingsPopUpPublicLinkEnabledToggle.Bind(guiContentSettings.ShowPopUpPublicLink);
            UIToolkitElements.SettingsPopUpOneSidedMeshEnabledToggle.Bind(guiContentSettings.ShowPopUpOneSidedMesh);
            UIToolkitElements.SettingsShowTooltipsToggle.Bind(guiContentSettings.ShowTooltips);
            UIToolkitElements.SettingsShowSelectorIndicatorToggle.Bind(guiContentSettings.ShowSelectorIndicator);
            UIToolkitElements.SettingsShowDistanceIndicatorToggle.Bind(guiContentSettings.ShowDistanceIndicator);
            UIToolkitElements.SettingsMixedRealityGUIOverlayModeAllowedToggle.Bind(Settings.MixedReality.AllowGUIOverlayMode);

            #region Extra

            UIToolkitElements.SettingsDebugControlsToggle.Bind(Settings.Dev.DebugControls);
            UIToolkitElements.SettingsDebugLiquidpediaToggle.Bind(Settings.Dev.DebugLiquidpedia);
            UIToolkitElements.SettingsDebugTooltipsToggle.Bind(Settings.Dev.DebugTooltips);
            UIToolkitElements.SettingsDebugGUIToggle.Bind(Settings.Dev.DebugGUI);

            #endregion

            UIToolkitElements.SettingsSelectedContentHighlightModeDropdown.Bind(Settings.VisualTheme.SelectionHighlightMode);
            UIToolkitElements.SettingsColorThemeDropdown.Bind(Settings.VisualTheme.ColorTheme);
            UIToolkitElements.SettingsBackgroundDropdown.Bind(Settings.VisualTheme.CameraBackground);
            UIToolkitElements.SettingsFloorDropdown.Bind(Settings.VisualTheme.Floor);

            #region Collab Settings

            UIToolkitElements.SettingsCollabAutoToggle.Bind(Settings.Collab.AutoCollab);
            UIToolkitElements.SettingsMicEnabledToggle.Bind(Settings.Collab.MicrophoneEnabled);
            UIToolkitElements.SettingsAudioEnabledToggle.Bind(Settings.Collab.SpeakerEnabled);
            UIToolkitElements.SettingsSharingLinkExpirationSlider.Bind(Settings.Collab.SharingLinkExpirationDays);

            #endregion

            #region QuickAction

            // These quick action controls bind to the same Collab settings as the Collab section
            // above, so both sets of controls show and edit one value.
            UIToolkitElements.AutomaticCollabToggle.Bind(Settings.Collab.AutoCollab);
            UIToolkitElements.MicrophoneEnabled.Bind(Settings.Collab.MicrophoneEnabled);
            UIToolkitElements.SpeakerEnabled.Bind(Settings.Collab.SpeakerEnabled);

            #endregion

            #region API Callbacks

            // When the multiplayer API disables auto collab, writing false here updates both auto
            // collab toggles bound to this setting. AutoApply then applies it like any user edit,
            // because GUIBoundSettings now differs from the applied settings.
            API.App.Routines.MultiplayerAPI.ActionsOnDisableAutoCollab.Add(() =>
            {
                Settings.Collab.AutoCollab.Value = false;
            });

            #endregion
        }

        private static void ExtraOneWayBindings()
        {
            // One-way only: the label shows the screen size and nothing is written back to
            // settings.
            StaticCoroutineManager.DoEveryFrame(UpdateDisplayedResolution);
        }

        /// <summary>
        /// Keeps the last size seen so the label text is reassigned only on a change. For example,
        /// going from 1920x1080 to 1280x720 sets the text once to "Current pixel resolution:
        /// 1280x720". Both last values start at 0, so the text is set on the first frame unless the
        /// screen reports 0x0.
        /// </summary>
        private static void UpdateDisplayedResolution()
        {
            _screenWidth = Screen.width;
            _screenHeight = Screen.height;

            if (_screenWidth == _lastCheckedScreenWidth && _screenHeight == _lastCheckedScreenHeight) return;

            _lastCheckedScreenWidth = _screenWidth;
            _lastCheckedScreenHeight = _screenHeight;

            UIToolkitElements.ActualAppViewportResolution.text = $"Current pixel resolution: {_screenWidth}x{_screenHeight}";
        }

        /// <summary>
        /// Static so the values persist between per-frame calls of UpdateDisplayedResolution.
        /// </summary>
        private static int _screenWidth;
        private static int _screenHeight;

        private static int _lastCheckedScreenWidth;
        private static int _lastCheckedScreenHeight;
    }
}
