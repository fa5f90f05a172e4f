/*
 * Exposes PrimalState.InitPhase in this namespace; reads and writes pass straight through to it.
 */
using MelveNex.Core.PrimalAppState;

namespace MelveNex.Core.GlobalAppState
{
    public static class MelveNexInitState
    {
        public static InitPhase InitPhase
        {
            get => PrimalState.InitPhase;
            set => PrimalState.InitPhase = value;
        }
    }
}
