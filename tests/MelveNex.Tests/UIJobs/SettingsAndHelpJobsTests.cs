/*
 * The constructor signs in and opens the general settings panel. The tests then change the
 * performance monitor toggle and check that the change is applied, saved by accept, undone by
 * cancel and reset by restore defaults. A last test checks that the run-all uber tests button
 * refuses a user without super access. Applied is the settings instance in use now, while Saved
 * reads the settings file back on every access, so waits can compare the two. Changes reach both
 * only later, so every change is followed by Until rather than an immediate assert.
 */
using System.IO;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.UIJobs
{
    /// <summary>
    /// Jobs I.49/I.50 (change a display setting, save, cancel, restore defaults), L.57 (the uber tests' run button and its access check), typed at the running program.
    /// </summary>
    public class SettingsAndHelpJobsTests
    {
        private static AllSettings Applied => GlobalSettingsState.AppliedInstance;
        /// <summary>
        /// Saved is a property rather than a cached value, so each read loads the file again and
        /// sees the latest save.
        /// </summary>
        private static AllSettings Saved => JsonSavedSettings();

        public SettingsAndHelpJobsTests()
        {
            SignInAlice();
            Lines("click settings-button", "click Settings");
            Assert.True(Displayed("general-settings"));
        }

        private static AllSettings JsonSavedSettings()
        {
            // Load returns a task. Until waits for it to complete, so reading Result afterwards
            // does not block.
            var loading = SettingsSerializer.Load();
            Until(() => loading.IsCompleted, "the saved settings read");
            return loading.Result;
        }

        [Fact]
        public void AChangedDisplaySettingIsAppliedAndSavedByAccept()
        {
            // The expected value is the opposite of the current one, so the test works whatever
            // state an earlier test left the setting in.
            bool value = !Applied.GUIContent.ShowPerformanceMonitor.Value;

            // The click goes to the part named switch inside the toggle element.
            ClickIn("settings-performance-monitor-toggle", "switch");
            Until(() => Applied.GUIContent.ShowPerformanceMonitor.Value == value, "the setting applied (auto-apply, every second)");
            Lines("click settings-accept-button");
            Until(() => Saved.GUIContent.ShowPerformanceMonitor.Value == value, "the setting saved");

            // Accept also closes the general settings panel.
            Assert.False(Displayed("general-settings"));
            NothingLogged();
        }

        [Fact]
        public void CancelPutsBackTheSavedValueOfAChangedSetting()
        {
            // The file's value is read before the change, which gives cancel a value to be
            // compared against.
            bool saved = Saved.GUIContent.ShowPerformanceMonitor.Value;

            ClickIn("settings-performance-monitor-toggle", "switch");
            Until(() => Applied.GUIContent.ShowPerformanceMonitor.Value != saved, "the setting applied");
            Lines("click settings-cancel-button");

            Until(() => Applied.GUIContent.ShowPerformanceMonitor.Value == saved, "the saved value back");
            Assert.False(Displayed("general-settings"));
        }

        [Fact]
        public void RestoreDefaultsPutsBackTheDefaultOfAChangedSetting()
        {
            // Turns the monitor on only if it is off. The wait below then requires it to be on,
            // and restore defaults is expected to turn it back off.
            if (!Applied.GUIContent.ShowPerformanceMonitor.Value) ClickIn("settings-performance-monitor-toggle", "switch");
            Until(() => Applied.GUIContent.ShowPerformanceMonitor.Value, "the setting changed from its default");

            Lines("click restore-default-settings-button");

            Until(() => !Applied.GUIContent.ShowPerformanceMonitor.Value, "the default back");
        }

        [Fact]
        public void TheRunAllUberTestsButtonIsRefusedWithoutSuperAccess()
        {
            // Record.Exception returns null when nothing is thrown. The assert then searches the
            // exception message joined with the log, so the refusal passes whether it is thrown or
            // only logged.
            var refused = Record.Exception(() => Lines("click run-all-uber-tests-button"));

            Assert.Contains("Running tests from console requires super access.", refused?.Message + string.Join("|", Logged));
            // The signed-in user must not hold the Super mod, otherwise the refusal would not be
            // expected.
            Assert.False(AppConfig.AppliedMods.HasFlag(WelveNixMods.Super));
        }
    }
}
