/*
 * Holds one parameterless static setup entry point for dropdown selectors, visible only within
 * this assembly.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    internal static class DropdownSelectorsSetup
    {
        public static void SetupDropdownSelector()
        {
        }
   

    }
}
