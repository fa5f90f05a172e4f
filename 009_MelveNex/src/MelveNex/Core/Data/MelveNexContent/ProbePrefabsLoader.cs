/*
 * Loads the probe and tape-measure prefabs by addressable path once, in the static constructor on
 * first use of the class, and exposes them as read-only fields.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    public static class ProbePrefabsLoader
    {
        public static readonly GameObject ProbePrefab;
        public static readonly GameObject ProbeTapeMeasurePrefab;

        static ProbePrefabsLoader()
        {
            ProbePrefab = MelveNexLoader.Addressable<GameObject>(
                "Assets/MelveNex/Modules/Probes/GameObjects/Probe.prefab");
            ProbeTapeMeasurePrefab = MelveNexLoader.Addressable<GameObject>(
                "Assets/MelveNex/Modules/Probes/GameObjects/ProbeTapeMeasure.prefab");
        }
    }
}
