/*
 * Forwards developer-tool calls to the performance monitor and the debug interface, and drives the
 * console through the shared DevToolsInterface.ConsoleEnabled flag.
 */
#nullable enable
using MelveNex.Modules.DevTools;

namespace MelveNex.API.App.Routines
{
    public static class DevToolsAPI
    {
        public static void PerformanceMonitorSetEnabled(bool enabled)
        {
            Performance.PerformanceMonitorSetEnabled(enabled);
        }

        public static void ShowDebugLog()
        {
            DevToolsInterface.ShowDebugLog();
        }

        public static void ToggleConsole()
        {
            // Reads the flag and writes back its negation, so two calls in a row restore the
            // original state.
            DevToolsInterface.ConsoleEnabled = !DevToolsInterface.ConsoleEnabled;
        }

        public static void OpenConsole()
        {
            DevToolsInterface.ConsoleEnabled = true;
        }

        public static void CloseConsole()
        {
            DevToolsInterface.ConsoleEnabled = false;
        }
    }
}
