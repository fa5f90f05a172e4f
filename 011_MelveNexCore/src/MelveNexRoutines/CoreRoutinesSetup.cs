/*
 * Runs the startup sequence: threading and the static coroutine manager first, then cached device
 * data and stored credentials, then platform settings, and last the per-frame player-state
 * routine.
 */
using MelveNex.Core.Data;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines
{
    public static class CoreRoutinesSetup
    {
        public static void Awake()
        {
            Threads.Awake();
            StaticCoroutineManager.Setup();
            LocalCache.Load();
            LocalCache.LoadRefreshTokenAndCredentialsFromCache();

            // Only Mobile gets extra setup here, which keeps the screen awake; Desktop and
            // MobileAccessibility do nothing in this switch.
            switch (AppConfig.Platform)
            {
                case Platform.Desktop:
                    break;
                case Platform.Mobile:
                    MobileOnlyAwake();
                    break;
                case Platform.MobileAccessibility:
                    break;
            }

            PlayerStateRoutines.Setup();
        }


        private static void MobileOnlyAwake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep; // To avoid auto-lock
        }
    }
}
