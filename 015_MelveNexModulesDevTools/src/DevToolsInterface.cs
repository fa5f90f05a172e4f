using MelveNex.Core.Data;
using UnityEngine;

namespace MelveNex.Modules.DevTools
{
    /// <summary>
    /// Public entry point to the developer consoles: the screen console on flat screens and the
    /// mixed reality console on head-mounted displays.
    /// </summary>
    public static class DevToolsInterface
    {
        private static bool _consoleEnabled;

        private static bool IsHeadMounted => AppConfig.Platform == Platform.HMD || AppConfig.Platform == Platform.XR
                                             || AppConfig.Platform == Platform.Xr;

        /// <summary>
        /// Shows or hides the console that fits the platform; the other one stays hidden.
        /// </summary>
        public static bool ConsoleEnabled
        {
            get => _consoleEnabled;
            set
            {
                _consoleEnabled = value;
                var helper = DevToolsHelper.Instance;
                if (helper == null)
                    return;

                if (helper.screenConsole != null)
                {
                    if (value && !IsHeadMounted)
                        helper.screenConsole.Activate();
                    else
                        helper.screenConsole.Deactivate();
                }

                if (helper.mixedRealityConsole != null)
                    helper.mixedRealityConsole.Shown = value && IsHeadMounted;
            }
        }

        /// <summary>
        /// Starts with both consoles hidden.
        /// </summary>
        public static void Start()
        {
            ConsoleEnabled = false;
        }

        /// <summary>
        /// Shows the console holding the debug log.
        /// </summary>
        public static void ShowDebugLog()
        {
            ConsoleEnabled = true;
        }

        /// <summary>
        /// Scales the screen console with the GUI, so its text keeps the size of the rest of the
        /// interface.
        /// </summary>
        public static void SetConsoleScale(float scale)
        {
            var helper = DevToolsHelper.Instance;
            if (helper == null || helper.screenConsole == null)
                return;
            helper.screenConsole.transform.localScale = Vector3.one * scale;
        }
    }
}
