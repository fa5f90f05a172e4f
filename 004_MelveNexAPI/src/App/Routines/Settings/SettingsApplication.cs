/*
 * Pushes a full set of user settings into the running app. Each settings collection is sent to a
 * handler for its type, and after the first application, collections whose values match the last
 * applied copy are skipped. Once all collections are handled, the values are stored in
 * SettingsAppState.AppliedSettings, mods are applied, a throttled log of what changed is written,
 * and SettingsAppliedEvent fires. The skip checks and the AutoCollab check compare against
 * AppliedSettings, so they depend on it still holding the previous values while the handlers run.
 * SetGUIScale stores the scale that ApplySafeArea later divides by.
 */
using MelveNex.API.App.Routines.Mods;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.DevTools;
using MelveNex.Modules.Guides;
using MelveNex.Modules.HighlightPlus;
using MelveNex.Modules.Indicators;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.Multiplayer;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.Modules.Scenery;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.Modules.UniversalRenderPipeline;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.Data.Settings;
using Newtonsoft.Json;
using Plugins.DissonanceVoice;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace MelveNex.API.App.Routines.Settings
{
    internal static class SettingsApplication
    {
        /// <summary>
        /// Raised at the end of Apply(AllSettings), after AppliedSettings has been updated and the
        /// log has been handled or scheduled.
        /// </summary>
        public readonly static UnityEvent SettingsAppliedEvent = new UnityEvent();

        /// <summary>
        /// True from the start of Apply(AllSettings) until its last step, including the time spent
        /// awaiting the display handler.
        /// </summary>
        public static bool Applying { get; private set; }

        /// <summary>
        /// Backed by GlobalSettingsState rather than a field here. While it is false, every
        /// collection is applied regardless of equality, and the one-time gizmo restore runs.
        /// </summary>
        public static bool EverApplied { get => GlobalSettingsState.EverApplied; private set => GlobalSettingsState.EverApplied = value; }

        /// <summary>
        /// The interval by which a publicly visible effect is applied.
        /// </summary>
        internal static float IntervalTimeForLoggingAppliedSettings = 0.2f;
        /// <summary>
        /// The last Time.time at which the public logging was performed for the applied settings.
        /// </summary>
        private static float _lastLoggedAppliedSettingsTime;
        /// <summary>
        /// Whether a delayed logging for the applied settings is already scheduled.
        /// </summary>
        private static bool _waitingToLogAppliedSettings;
        /// <summary>
        /// How many times was the public logging for the applied settings skipped, since the last logging (starts from 0).
        /// </summary>
        /// <remarks>
        /// If an exception occurs while applying some settings, this variable might be set to 1 prematurely,
        /// since it won't be cleared in this case.
        /// </remarks>
        private static int _appliedSettingsSkippedLogCount;
        /// <summary>
        /// A copy of AppliedSettings that was logged last.
        /// </summary>
        private static AllSettings _lastLoggedSettings;


        /// <summary>
        /// Runs before the class is first used. It subscribes ModsAPI.ApplyMods to the event on
        /// SettingsAPI, not to this class's own SettingsAppliedEvent.
        /// </summary>
        static SettingsApplication()
        {
            SettingsAPI.SettingsAppliedEvent.AddListener(ModsAPI.ApplyMods);
        }

        /// <summary>
        /// Collections are awaited one at a time, in list order. EverApplied is set and
        /// AppliedSettings is updated only after the loop, so each handler compares against the
        /// values from the previous call, and on the first call every collection is applied.
        /// </summary>
        public static async Task Apply(AllSettings allSettings)
        {
            Applying = true;

            foreach (var settings in allSettings.SettingsCollectionsList)
            {
                await Apply(settings);
            }

            EverApplied = true;

            SettingsAppState.AppliedSettings.CopyValuesFrom(allSettings);

            ModsAPI.ApplyMods();

            LogAppliedSettingsNowOrAfterIntervalTime(IntervalTimeForLoggingAppliedSettings);

            SettingsAppliedEvent.Invoke();

            Applying = false;
        }

        /// <summary>
        /// Collection types not listed in the switch are ignored. The display handler is the only
        /// one awaited.
        /// </summary>
        private static async Task Apply(SettingsCollectionBase settings)
        {
            switch (settings)
            {
                case CameraSettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.Camera))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case CollabSettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.Collab))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case DeveloperSettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.Dev))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case DisplaySettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.Display))
                    {
                        await Apply(typedSettings);
                    }
                    break;
                case GUIContentSettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.GUIContent))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case AugmentedRealitySettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.AugmentedReality))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case QuickLoadCacheSettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.QuickLoadCache))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case GraphicsQualitySettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.GraphicsQuality))
                    {
                        Apply(typedSettings);
                    }
                    break;
                case VisualThemeSettings typedSettings:
                    if (!EverApplied || !typedSettings.ValuesEqual(SettingsAppState.AppliedSettings.VisualTheme))
                    {
                        Apply(typedSettings);
                    }
                    break;
            }
        }

        private static void Apply(AugmentedRealitySettings settings)
        {
            Plugins.elleLin.API.ApplyMRTKSettings.Apply(settings);
        }

        public static void Apply(CameraSettings settings)
        {
            ApplyClipping(settings);

            ApplyMovement(settings);
        }

        private static void ApplyMovement(CameraSettings settings)
        {
            // Only Windows and iOS change movement. Any other platform keeps its current movement
            // values.
            switch (AppConfig.Platform)
            {
                case Platform.Windows:
                    ApplyDesktopMovement(settings);
                    break;
                case Platform.iOS:
                    ApplyMobileMovement(settings);
                    break;
            }
        }

        private static void ApplyDesktopMovement(CameraSettings settings)
        {
            RuntimeLevelDesignModule.MoveSpeed = settings.MoveSpeed.Value;
            RuntimeLevelDesignModule.LookSpeed = settings.LookSpeed.Value;
            RuntimeLevelDesignModule.ZoomSpeed = settings.ZoomSpeed.Value;
        }

        private static void ApplyMobileMovement(CameraSettings settings)
        {
            // The ARCamera setting is honoured only when the GeoTrailAugmentedReality mod flag is
            // set. Otherwise the AR camera is forced on.
            CameraActions.ARCameraEnabled = AppConfig.AppliedMods.HasFlag(WelveNixMods.GeoTrailAugmentedReality) ? settings.ARCamera.Value : true;
        }

        private static void ApplyClipping(CameraSettings settings)
        {
        }

        /// <summary>
        /// Called before AppliedSettings is overwritten, so AppliedSettings.Collab still holds the
        /// previously applied values. The microphone and speaker states are set on every call.
        /// </summary>
        private static void Apply(CollabSettings settings)
        {
            // Only a change of this setting switches automatic collaboration: switching it off
            // disconnects any session, which a changed microphone or speaker must leave running.
            if (!EverApplied || settings.AutoCollab.Value != SettingsAppState.AppliedSettings.Collab.AutoCollab.Value)
                MultiplayerInterface.SwitchAutomaticCollaboration(settings.AutoCollab.Value);

            VoiceInterface.SetMicrophoneEnabled(settings.MicrophoneEnabled.Value);
            VoiceInterface.SetSpeakerEnabled(settings.SpeakerEnabled.Value);
        }

        public static void Apply(DeveloperSettings settings)
        {
            PrimalDevState.DebugLiquidpedia = settings.DebugLiquidpedia.Value;
            PrimalDevState.DebugGUI = settings.DebugGUI.Value;

            PrimalDevState.DebugControlsAppliedValue = settings.DebugControls.Value;
            PrimalDevState.DebugGUIAppliedValue = settings.DebugGUI.Value;

            VisualElementExtensions.LongPressTimeThresholdOnMs = settings.LongPressTimeThresholdOnMs.Value;
            VisualElementExtensions.LongPressRangeThresholdOnPixels = settings.LongPressRangeThresholdOnPixels.Value;
        }

        /// <summary>
        /// SetGUIScale must run before ApplySafeArea, because the safe-area border divides by the
        /// _appliedGUIScale that SetGUIScale stores.
        /// </summary>
        public static async Task Apply(DisplaySettings settings)
        {
            SetGUIScale(settings);
            UIToolkitInterface.SetGUIReferenceDPI(settings.GUIReferenceDPI.Value);

            Application.targetFrameRate = settings.TargetFrameRate.Value;

            // In Unity, a nonzero vSyncCount generally makes the frame rate follow the display,
            // overriding targetFrameRate on most platforms.
            QualitySettings.vSyncCount = settings.VSyncPasses.Value;

            if (AppConfig.Platform == Platform.iOS)
            {
                ApplySafeArea(settings);
            }
        }

        /// <summary>
        /// On Android the scale ranges from 0.6 to 1.2. On other platforms it ranges from 0.5 to
        /// 1.5.
        /// </summary>
        private static float MinScale => AppConfig.Platform == Platform.Android ? 0.6f : 0.5f;

        private static float MaxScale => AppConfig.Platform == Platform.Android ? 1.2f : 1.5f;

        /// <summary>
        /// The GUI scale computed by the last call to SetGUIScale.
        /// </summary>
        private static float _appliedGUIScale = 1f;

        private static void SetGUIScale(DisplaySettings settings)
        {
            var guiScale = settings.GUIScale;

            // The setting is normalised to 0–1 within its Min–Max range and then interpolated;
            // Mathf.Lerp clamps the fraction to 0–1. For example, with Min 0, Max 10 and Value 5
            // on Windows, the fraction is 0.5 and the scale is 0.5 + 0.5 × 1.0 = 1.0.
            var scale = Mathf.Lerp(MinScale, MaxScale, ((float)guiScale.Value - guiScale.Min) / (guiScale.Max - guiScale.Min));

            var screenDiagonalInches = AppConfig.ScreenDiagonalInches;
            // A diagonal of zero or less leaves the scale unreduced. Screens under 7 inches get
            // ×0.6, screens from 7 up to 12 inches get ×0.75, and larger screens keep the
            // interpolated value. For example, a scale of 1.0 on a 10-inch screen becomes 0.75.
            if (screenDiagonalInches > 0)
            {
                if (screenDiagonalInches < 7)
                {
                    scale *= 0.6f;
                }
                else if (screenDiagonalInches < 12)
                {
                    scale *= 0.75f;
                }
            }

            _appliedGUIScale = scale;
            UIToolkitInterface.SetGUIScale(scale);
            DevToolsInterface.SetConsoleScale(scale);
        }

        private static void ApplySafeArea(DisplaySettings settings)
        {
            var safeArea = Screen.safeArea;

            // The left inset is divided by the computed GUI scale, so that the border, given in
            // panel units, matches the safe-area inset in pixels.
            UIToolkitElements.PanelsArea.style.borderLeftWidth = new StyleFloat(safeArea.xMin / _appliedGUIScale);
        }

        private static void Apply(GUIContentSettings settings)
        {
            DevToolsAPI.PerformanceMonitorSetEnabled(settings.ShowPerformanceMonitor.Value);

            // The last selected gizmo is restored only on the first application, and NoGizmo
            // leaves the current gizmo untouched.
            if (EverApplied == false)
            {
                var gizmoType = settings.LastSelectedTransformGizmo.Value;
                if (gizmoType != TransformGizmoType.NoGizmo)
                {
                    TransformGizmoAPI.ChangeGizmo(gizmoType);
                }
            }

            // The selection indicator turns on only if the setting is on and a target exists at
            // the moment settings are applied.
            IndicatorsInterface.SelectionIndicatorEnabled = settings.ShowSelectorIndicator.Value && IndicatorsInterface.SelectionIndicatorTarget != null;
        }

        /// <summary>
        /// Logs at most once per interval. For example, suppose the last log was at t=10.0. An
        /// apply at 10.1 is within 0.2 s, so it schedules a log 0.2 s later with the skip count at
        /// 1. A further apply before that log only raises the count to 2. The scheduled log then
        /// reports the skips and diffs against the state at 10.0, covering both changes. Because
        /// the last log time starts at 0, applies within the first 0.2 s of Time.time are deferred.
        /// </summary>
        private static void LogAppliedSettingsNowOrAfterIntervalTime(float intervalTimeInSeconds)
        {
            if (_waitingToLogAppliedSettings)
            {
                _appliedSettingsSkippedLogCount++;
            }
            else if (Time.time - _lastLoggedAppliedSettingsTime > intervalTimeInSeconds)
            {
                LogAppliedSettings();
            }
            else
            {
                _waitingToLogAppliedSettings = true;
                _appliedSettingsSkippedLogCount = 1;
                StaticCoroutineManager.DoActionAfterSeconds(LogAppliedSettings, intervalTimeInSeconds);
            }
        }

        /// <summary>
        /// The scheduled call reads AppliedSettings when it runs, not when it was scheduled. The
        /// first log prints the whole settings as JSON; later logs print only differences from the
        /// last logged copy.
        /// </summary>
        private static void LogAppliedSettings()
        {
            if (_appliedSettingsSkippedLogCount > 0)
            {
                Debug.Log($"Skipped logging applied settings {_appliedSettingsSkippedLogCount} times.");
            }
            if (_lastLoggedSettings == null)
            {
                Debug.Log($"Applied initial settings {SettingsAppState.AppliedSettings.ToJsonString(Formatting.None)}.");

                // A fresh instance is created only to receive the copy below, and it is reused
                // after that.
                _lastLoggedSettings = new AllSettings();
            }
            else
            {
                var newAppliedSettingsMessage = DiffLogString(_lastLoggedSettings, SettingsAppState.AppliedSettings);
                // An empty diff means no setting differs from the last logged copy, so only the
                // skip message, if any, is written.
                if (newAppliedSettingsMessage != "")
                {
                    Debug.Log($"Applied new settings: {newAppliedSettingsMessage}.");
                }
            }

            // The copy is kept rather than a reference, so later changes to AppliedSettings still
            // show up in the next diff.
            _lastLoggedSettings.CopyValuesFrom(SettingsAppState.AppliedSettings);

            _lastLoggedAppliedSettingsTime = Time.time;
            _waitingToLogAppliedSettings = false;
            _appliedSettingsSkippedLogCount = 0;
        }

        /// <summary>
        /// Collections and settings are paired by position with Zip, so both lists must share the
        /// same order, and any extra entries in the longer list are ignored. Each change adds a new
        /// line plus "label changed from X to Y", so a non-empty result begins with a line break.
        /// </summary>
        private static string DiffLogString(AllSettings from, AllSettings to)
        {
            var resultValueString = "";
            foreach (var (fromCollection, toCollection) in from.SettingsCollectionsList.Zip(to.SettingsCollectionsList, (a, b) => (a, b)))
            {
                if (!fromCollection.ValuesEqual(toCollection))
                {
                    foreach (var (fromSetting, toSetting) in fromCollection.List.Zip(toCollection.List, (a, b) => (a, b)))
                    {
                        if (!fromSetting.ValueEquals(toSetting))
                        {
                            resultValueString += Environment.NewLine;
                            resultValueString = resultValueString + fromSetting.Label + " changed from " + fromSetting.ValueToString() + " to " + toSetting.ValueToString();
                        }
                    }
                }
            }
            return resultValueString;
        }

        public static void Apply(QuickLoadCacheSettings settings)
        {
            // The value is converted to ulong before multiplying, so the product is computed in 64
            // bits. Gigabytes are decimal: a value of 5 gives 5,000,000,000 bytes.
            WelveNixClientInterface.RestAutoCacheSizeInBytes = (ulong)settings.AutoCacheMaxSizeInGigaBytes.Value * 1000000000UL;
        }

        public static void Apply(GraphicsQualitySettings settings)
        {
            UniversalRenderPipelineInterface.BaselineGraphicsQuality = settings.Baseline.Value;
            HighlightPlusInterface.ApplyQuality(settings.Baseline.Value);
        }

        private static void Apply(VisualThemeSettings settings)
        {
            HighlightPlusInterface.ApplySelectionHighlightMode(settings.SelectionHighlightMode.Value);
            Scenery.ColorTheme = settings.ColorTheme.Value;
            ApplyFloor(settings);
            Scenery.CameraBackground = settings.CameraBackground.Value;
        }

        private static void ApplyFloor(VisualThemeSettings settings)
        {
            // The camera-feed background forces Floor to None by writing into the passed settings
            // object. That object belongs to the list later copied into AppliedSettings, so the
            // stored applied value becomes None as well.
            if (settings.CameraBackground.Value == CameraBackground.CameraFeed)
            {
                settings.Floor.Value = Floor.None;
            }
            Scenery.Floor = settings.Floor.Value;
        }
    }
}
