/*
 * Opens the settings screen as the signed-in test user and flips the performance monitor switch.
 * It checks that the monitor object held by DevToolsHelper follows the applied setting and returns
 * to it on cancel.
 */
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.DevTools;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Scene
{
    /// <summary>
    /// Job 49 for the performance monitor: its settings switch shows and hides the scene's monitor that DevToolsHelper holds.
    /// </summary>
    public class PerformanceMonitorJobTests
    {
        [Fact]
        public void ThePerformanceMonitorSwitchShowsTheMonitor()
        {
            SignInAlice();
            Lines("click settings-button", "click Settings");
            var monitor = DevToolsHelper.Instance.graphyPerformanceMonitor;
            bool shown = GlobalSettingsState.AppliedInstance.GUIContent.ShowPerformanceMonitor.Value;
            // The test starts from whatever the applied setting is, so it works with the monitor
            // on or off.
            Assert.Equal(shown, monitor.activeSelf);

            ClickIn("settings-performance-monitor-toggle", "switch");

            Until(() => monitor.activeSelf == !shown, "the monitor shown or hidden (auto-apply, every second)");
            Lines("click settings-cancel-button");
            // Cancel must undo the unsaved toggle.
            Until(() => monitor.activeSelf == shown, "the saved setting back");
        }
    }
}
