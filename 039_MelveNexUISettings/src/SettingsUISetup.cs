/*
 * Startup sequence for the settings UI: Awake opens the default tab. FirstFrame loads and applies
 * saved settings, binds controls and window callbacks, then turns on auto apply and starts polling
 * AutoApply.
 */
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.MelveNexRoutines.Helpers;
using System.Threading.Tasks;

namespace MelveNex.UI.Settings
{
    public static class SettingsUISetup
    {
        public static void Awake()
        {
            UIToolkitElements.SettingsDefaultTab.SelectThisPage();
        }

        public static async Task FirstFrame()
        {
            await SettingsUIActions.Load();

            SettingsControlBindings.Bind();
            SettingsWindow.RegisterSettingsCallbacks();

            // Switched on only after load and binding, so AutoApply starts from values already
            // applied.
            SettingsControlBindings.AutoApplyGUIBoundSettingsChanges = true;
            Async.DoRepeatedlyUntilApplicationQuits(SettingsUIActions.AutoApply, 1);
        }
    }
}
