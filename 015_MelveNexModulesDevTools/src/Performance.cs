namespace MelveNex.Modules.DevTools
{
    /// <summary>
    /// Turns the on-screen performance monitor held by DevToolsHelper on and off.
    /// </summary>
    public static class Performance
    {
        public static bool PerformanceMonitorEnabled { get; private set; }

        public static void PerformanceMonitorSetEnabled(bool enabled)
        {
            PerformanceMonitorEnabled = enabled;
            var monitor = DevToolsHelper.Instance != null ? DevToolsHelper.Instance.graphyPerformanceMonitor : null;
            if (monitor != null)
                monitor.SetActive(enabled);
        }
    }
}
