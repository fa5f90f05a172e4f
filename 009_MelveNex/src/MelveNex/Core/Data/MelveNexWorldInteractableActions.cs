using System;
using System.Collections.Generic;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// This is kept for legacy reasons currently, as many other scripts depend on it.
    /// </summary>
    public static class MelveNexWorldInteractableActions
    {
        /// <summary>
        /// A single multicast delegate; subscribers add to it with += and it starts as a no-op so
        /// Invoke needs no null check.
        /// </summary>
        public static Action<MelveNexWorldInteractableData> ClickActions = _ => { };
        public static readonly List<Action<MelveNexWorldInteractableData>> MixedRealityManipulationStartedActions = new();
        public static readonly List<Action<MelveNexWorldInteractableData>> MixedRealityManipulationEndedActions = new();
    }
}
