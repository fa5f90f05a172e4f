/*
 * Holds the current startup phase; it starts at Awake, the enum's zero value.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalAppState
{
    internal static class PrimalState
    {
        internal static InitPhase InitPhase;
    }

    public enum InitPhase
    {
        Awake,
        Start,
        FirstFrame,
        AfterFirstFrame,
        WaitingForUIToBeInitialized,
    }
}
