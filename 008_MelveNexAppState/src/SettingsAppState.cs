/*
 * Exposes the globally applied settings instance, read live on each access.
 */
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;

namespace MelveNex.AppState
{
    public static class SettingsAppState
    {
        public static AllSettings AppliedSettings => GlobalSettingsState.AppliedInstance;
    }
}
