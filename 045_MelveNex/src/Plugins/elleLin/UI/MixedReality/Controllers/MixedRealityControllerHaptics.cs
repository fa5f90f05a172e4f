/*
 * Groups controller vibration constants, an enabled frequency of one and a disabled frequency and
 * amplitude of zero, with a settings shortcut behind a static Vibrate entry point keyed by
 * controller handedness.
 */
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;

using Microsoft.MixedReality.Toolkit.Utilities;


namespace Plugins.elleLin.UI.MixedReality.Controllers {
    public static class MixedRealityControllerHaptics {
        /// <summary>
        /// Re-reads GlobalSettingsState.AppliedInstance on each access, so newly applied settings
        /// are seen without caching.
        /// </summary>
        static MixedRealitySettings MixedRealitySettings => GlobalSettingsState.AppliedInstance.MixedReality;

        const float HapticsEnabledVibrationFrequency = 1f;
        const float HapticsDisabledVibrationFrequency = 0;
        const float HapticsDisabledVibrationAmplitude = 0;

        public static void Vibrate(Handedness controllerHandedness) {
        }
    }
}
