/*
 * Wires the settings window's buttons and read-only labels. Closing the panel or pressing Cancel
 * reloads the saved settings and drops unsaved edits, while Accept saves the applied settings.
 * Cancel and Accept also close the window. Two more buttons open the developer console or restore
 * defaults. Two labels refresh the cache sizes every second.
 */
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using WelveNia.Container;
using MelveNex.Modules.DevTools;
using System;
using System.Globalization;
using UnityEngine;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.Settings
{
    internal static class SettingsWindow
    {
        internal static void RegisterSettingsCallbacks()
        {
            RegisterCommonButtonCallbacks();
            RegisterExtraButtonCallbacks();
            RegisterReadOnlyDataCallbacks();
        }

        private static void RegisterCommonButtonCallbacks()
        {
            #region Default operations (cancel, accept)

            Element.closePanelButton.Button.clicked += async () => await SettingsUIActions.CancelChanges();
            UIToolkitElements.SettingsCancelButton.clicked += async () => await SettingsUIActions.CancelChanges();
            UIToolkitElements.SettingsAcceptButton.clicked += async () => await SettingsUIActions.SaveChanges();

            // Added after the async handlers, which return at their first unfinished await, so the
            // window can close before the load or save has finished.
            UIToolkitElements.SettingsCancelButton.clicked += Element.CloseWindow;
            UIToolkitElements.SettingsAcceptButton.clicked += Element.CloseWindow;

            #endregion
        }

        private static void RegisterExtraButtonCallbacks()
        {
            UIToolkitElements.SettingsOpenConsoleButton.Button.clicked += () => DevToolsInterface.ConsoleEnabled = true;
            UIToolkitElements.RestoreDefaultSettingsButton.Button.clicked += () => SettingsUIActions.Reset();
        }

        private static void RegisterReadOnlyDataCallbacks()
        {
            // Every(1000) reruns this every 1000 ms on the UI Toolkit scheduler. Bytes divided by
            // 1,000,000 give megabytes rounded to three decimals, printed with the invariant
            // culture so the separator is always a point. For example, 1,234,567,890 bytes shows
            // as 1234.568.
            UIToolkitElements.AutoCacheSizeValueLabel.schedule.Execute(() =>
            {
                UIToolkitElements.AutoCacheSizeValueLabel.text = Math.Round(GlobalAppState.DeviceData.AutoCacheSizeInBytes / 1_000_000f, 3).ToString("G", CultureInfo.InvariantCulture);
            }).Every(1000);

            UIToolkitElements.OfflineProjectsSizeValueLabel.schedule.Execute(() =>
            {
                UIToolkitElements.OfflineProjectsSizeValueLabel.text = Math.Round(GlobalAppState.DeviceData.AlwaysCacheSizeInBytes / 1_000_000f, 3).ToString("G", CultureInfo.InvariantCulture);
            }).Every(1000);
        }

        /// <summary>
        /// Static reference to the settings panel window, used for its close button and
        /// CloseWindow.
        /// </summary>
        private static readonly FloatingWindow1 Element = UIToolkitElements.SettingsPanel;
    }
}
