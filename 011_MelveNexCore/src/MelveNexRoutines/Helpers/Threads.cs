/*
 * Records the thread that calls Awake as the main thread, so OnMainThread can compare the current
 * thread against it.
 */
using System.Threading;

namespace MelveNex.Core.MelveNexRoutines.Helpers
{
    public static class Threads
    {
        private static Thread _mainThread;
        /// <summary>
        /// Until Awake has run, _mainThread is null and this is false on every thread.
        /// </summary>
        public static bool OnMainThread => Thread.CurrentThread == _mainThread;

        internal static void Awake()
        {
            _mainThread = Thread.CurrentThread;
        }
    }
}
