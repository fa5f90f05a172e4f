/*
 * Sets a state's IsActive through SetIsActive, and only when the value actually changes.
 */
using MelveNex.API.Content.Server.State;
using MelveNex.Core.Data.State;

namespace MelveNex.API.Content.Modification
{
    public static class StateModifierAndServerSync
    {
        public static void ChangeIsActive(
            BaseState baseState,
            bool isActive)
        {
            if (baseState.IsActive == isActive)
            {
                return;
            }
            baseState.SetIsActive(isActive);
        }
    }
}
