/*
 * Gives other code a cached handle to one component that holds the performance monitor object and
 * the screen and mixed-reality console components, found through SingletonComponents the first
 * time it is needed.
 */
using MelveNex.Core.PrimalRoutines;
using QFSW.QC;
using QFSW.QC.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelveNex.Modules.DevTools
{
    public class DevToolsHelper : MonoBehaviour
    {
        public static DevToolsHelper Instance
        {
            get
            {
                // The lookup runs again on each access while it returns null, and "is null" skips
                // Unity's destroyed-object check, so a destroyed cached component is still
                // returned.
                if (_instance is null)
                {
                    _instance = SingletonComponents.FindInstance<DevToolsHelper>();
                }
                return _instance;
            }
        }

        static DevToolsHelper _instance;

        public GameObject graphyPerformanceMonitor;
        public QuantumConsole screenConsole;
        public MixedRealityConsole mixedRealityConsole;
    }
}
