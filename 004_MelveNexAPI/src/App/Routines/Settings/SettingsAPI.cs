/*
 * Wraps applying and saving settings. Apply hands a settings object to SettingsApplication. Save
 * can apply first, then writes whatever SettingsAppState currently holds as applied settings to
 * the device.
 */
using UnityEngine;
using MelveNex.AppState;
using MelveNex.Core.Data.Settings;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace MelveNex.API.App.Routines.Settings
{
    public static class SettingsAPI
    {
        public static UnityEvent SettingsAppliedEvent => SettingsApplication.SettingsAppliedEvent;
        public static bool Applying => SettingsApplication.Applying;
        public static bool EverApplied => SettingsApplication.EverApplied;

        public static async Task Apply(AllSettings settings)
        {
            await SettingsApplication.Apply(settings);
        }

        public static async Task Save(AllSettings settings, bool apply = true)
        {
            if (apply)
                await Apply(settings);

            // The applied state is saved, not the argument. With apply set to false, the settings
            // passed in are not what gets written.
            await SaveAppliedSettings();
        }

        public static async Task SaveAppliedSettings()
        {
            await SettingsSerializer.Save(SettingsAppState.AppliedSettings);
            // Logs only after the save task has completed.
            Debug.Log($"Saved settings to device (in {SettingsSerializer.JsonFilePath}).");
        }
    }
}
