/*
 * Public entry points that forward unchanged to internal code. One turns WelveNix collar and tube
 * data into MelveNexWell objects, and the other instantiates a well under a space.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.Modifiers;
using UnityEngine;

namespace MelveNex.Modules.WellSpawner
{
    public static class WellSpawnerInterface
    {
        public static List<MelveNexWell> WelveNixToMelveNexWellCollars(MelveNexWellTubes melveNexWellTubes, WelveNixBoreholeCollars welveNixCollars, ref ScalingParam scalingParam) { return WelveNixToMelveNex.ToWellCollars(melveNexWellTubes, welveNixCollars, ref scalingParam); }
        public static GameObject SpawnWell(MelveNexWell melveNexWell, MelveNexSpace space) { return WellSpawner.SpawnWell(melveNexWell, space); }
    }
}
