/*
 * Loads the space prefab from its addressable path once, when the class is first used, and shares
 * that one reference.
 */
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    internal static class MelveNexSpacePrefabLoader
    {
        public static readonly GameObject SpacePrefab;

        static MelveNexSpacePrefabLoader()
        {
            SpacePrefab = MelveNexLoader.Addressable<GameObject>("Assets/MelveNex/Core/GameObjects/Space/Space.prefab");
        }
    }
}
