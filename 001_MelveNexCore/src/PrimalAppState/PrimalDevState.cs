/*
 * Global debug switches that any code can read or flip at run time; all start off.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalAppState
{
    public static class PrimalDevState
    {
        public static bool DebugLiquidpedia = false;
        public static bool DebugGUI = false;
        
        public static bool DebugControlsAppliedValue = false;
        public static bool DebugGUIAppliedValue = false;
    }
}
