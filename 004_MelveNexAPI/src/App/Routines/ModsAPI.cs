/*
 * Thin public entry points that forward mod application and license-based mod setup to
 * FeaturesModsInterface.
 */
using MelveNex.Modules.Authorization;
using MelveNex.Modules.WellSpawner;
using MelveNex.Core.Data;
using MelveNex.Core.Routines;
using JetBrains.Annotations;

namespace MelveNex.API.App.Routines
{
    public static class ModsAPI
    {
        public static void ApplyMods(bool previewMode = false, bool developerMode = false)
        {
            // Passes developerMode first and previewMode second, the reverse of this method's own
            // parameter order.
            FeaturesModsInterface.ApplyMods(developerMode, previewMode);
        }

        public static void ApplyMods(WelveNixMods userAccess)
        {
            FeaturesModsInterface.ApplyMods(userAccess);
        }

        public static void SetModsAccordingToLicense()
        {
            FeaturesModsInterface.SetModsAccordingToLicense();
        }
    }
}
