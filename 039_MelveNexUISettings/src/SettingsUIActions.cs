/*
 * Carries out the settings panel actions on the shared GUIBoundSettings: auto apply, apply, save,
 * cancel, load from device and reset to defaults. Apply(AllSettings), Reset and Load (unless
 * called with apply false) copy values into GUIBoundSettings and then go through the parameterless
 * Apply. That method reverts locked settings to their applied values and passes GUIBoundSettings
 * to SettingsAPI.Apply. Cancel reloads the saved settings, and Reset saves right after applying.
 */
using MelveNex.API.App.Routines.Settings;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.GUI.WelveNia;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;
using Math = System.Math;
using Screen = UnityEngine.Device.Screen;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.Settings
{
    public static class SettingsUIActions
    {
        #region Settings user actions

        /// <summary>
        /// Polled repeatedly from SettingsUISetup. It returns early while an apply is running,
        /// before auto apply is switched on, or when nothing differs from the applied settings, so
        /// polling applies only real edits.
        /// </summary>
        internal static async Task AutoApply()
        {
            if (SettingsAPI.Applying) return;
            if (!SettingsControlBindings.AutoApplyGUIBoundSettingsChanges) return;
            if (SettingsControlBindings.GUIBoundSettings.ValuesEqual(SettingsAppState.AppliedSettings)) return;

            await Apply();
        }

        internal static async Task Apply()
        {
            // Before the first apply, locks are not enforced and every value passes through.
            if (SettingsAPI.EverApplied) EnforceLockedSettings();
            await SettingsAPI.Apply(SettingsControlBindings.GUIBoundSettings);
        }

        public static async Task SaveChanges()
        {
            await SettingsAPI.SaveAppliedSettings();
            GlobalAppState.UserLog.AddMessage("Accepted settings changes.");
        }

        public static async Task CancelChanges()
        {
            await Load();
            GlobalAppState.UserLog.AddMessage("Canceled settings changes.");
        }

        private static void EnforceLockedSettings()
        {
            // Zip pairs settings by position, which relies on both SettingsList orders matching. A
            // locked setting whose edited value differs is reset to its applied value, while other
            // edits are kept.
            foreach ((SettingBase s1, SettingBase s2) in SettingsControlBindings.GUIBoundSettings.SettingsList.Zip(SettingsAppState.AppliedSettings.SettingsList, (a, b) => (a, b)))
            {
                if (s1.ValueEquals(s2)) continue;
                if (!SettingsLocking.SettingIsLocked(s1.Label)) continue;

                s1.CopyValueFrom(s2);
            }
        }

        public static async Task Apply(AllSettings settings)
        {
            SettingsControlBindings.GUIBoundSettings.CopyValuesFrom(settings);
            await Apply();
        }

        /// <summary>
        /// With apply false, the loaded values stay in GUIBoundSettings unapplied until AutoApply
        /// or an explicit apply picks them up.
        /// </summary>
        public static async Task Load(bool apply = true)
        {
            AllSettings appliedSettingsSnapshot = await SettingsSerializer.Load();
            SettingsControlBindings.GUIBoundSettings.CopyValuesFrom(appliedSettingsSnapshot);

            Debug.Log($"Loaded last saved settings from device (in {SettingsSerializer.JsonFilePath}).");

            // Apply settings after loading, otherwise we need to change that they don't match
            if (apply)
                await Apply();
        }

        public static async Task Reset()
        {
            SettingsControlBindings.GUIBoundSettings.CopyValuesFrom(new AllSettings());

            Debug.Log("Reset settings to default.");

            await Apply();
            // Saves AppliedSettings after Apply, meaning the values actually applied after lock
            // enforcement, not the raw defaults.
            await SettingsSerializer.Save(SettingsAppState.AppliedSettings);
        }

        #endregion
    }
}
