using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using WelveNia;
using WelveNia.Advanced;
using UnityEngine.UIElements;

namespace MelveNex.Modules.Authorization
{
    /// <summary>
    /// Turns the signed-in user's licence into feature flags (mods) and shows or hides the
    /// interface's WelveNixVisualElements by them. The licence comes only from the id token's
    /// "extension_license" claim; a signed-in user without that claim has the free licence.
    /// </summary>
    public static class FeaturesModsInterface
    {
        private const string UserSpaceId = "UserSpace";

        static FeaturesModsInterface()
        {
            LicenseItemControl.InjectLicenseReadersForBinding(() => LicenseMods, () => ModsRemovedByRole,
                () => AppliedMods);
        }

        /// <summary>
        /// Undefined while nobody is signed in.
        /// </summary>
        public static WelveNixMods LicenseMods { get; private set; } = WelveNixMods.Undefined;

        public static WelveNixMods AppliedMods => AppConfig.AppliedMods;

        public static WelveNixMods LicensePlusDevMods => LicenseMods | WelveNixMods.DevModeEnabled;

        public static WelveNixMods LicensePlusPreviewMods => LicenseMods | WelveNixMods.PreviewModeEnabled;

        /// <summary>
        /// Rights the user's role in the selected space takes away; nothing while no shared space
        /// is selected.
        /// </summary>
        public static WelveNixMods ModsRemovedByRole
        {
            get
            {
                AvailableProjectItem item = GlobalSelector.SelectedSpaceMeta?.AvailableProjectItem;
                if (item == null || item.SpaceId == UserSpaceId)
                {
                    return WelveNixMods.Undefined;
                }

                return item.SpaceMod;
            }
        }

        public static void SetLicenseModsFromLoggedInUser()
        {
            WelveNixMods licenseMods = SignedUserData.LoggedIn
                ? ModsOfLicense(SignedUserData.License)
                : WelveNixMods.Undefined;

            if (PrimalOfflineModeState.Enabled)
            {
                licenseMods = (licenseMods & ~WelveNixMods.OfflineModeRemoves) | WelveNixMods.OfflineModeAdds;
            }

            LicenseMods = licenseMods;
        }

        /// <summary>
        /// Licence names as the token's claim carries them; no claim, or a name not listed, is the
        /// free licence. Only the top licence unlocks the developer and preview mode settings.
        /// </summary>
        private static WelveNixMods ModsOfLicense(string license)
        {
            switch (license?.Trim().ToLowerInvariant())
            {
                case "super":
                    return WelveNixMods.SuperLicense | WelveNixMods.UnlockFeatures | WelveNixMods.UnlockFeaturesFromPrimals;
                case "basic":
                    return WelveNixMods.BasicLicense;
                case "guest":
                case "guestviewer":
                    return WelveNixMods.GuestViewerLicense;
                default:
                    return WelveNixMods.FreeLicense;
            }
        }

        public static void ApplyMods(WelveNixMods mods)
        {
            AppConfig.Mods[0] = mods;
            foreach (VisualElement root in UIToolkitElementsInitializer.AllRoots)
            {
                ApplyModsToGUISubset(mods, root);
            }

            AppConfig.InvokeModsAppliedEvent();
        }

        public static void ApplyModsToGUISubset(WelveNixMods mods, VisualElement visualElement)
        {
            if (visualElement == null)
            {
                return;
            }

            visualElement.Query<WelveNixVisualElement>().ForEach(element => ApplyModToVisualElement(mods, element));
        }

        /// <summary>
        /// Shown when the element's mod is present, or when it is absent and the element asks for
        /// the negative; hidden otherwise.
        /// </summary>
        public static void ApplyModToVisualElement(WelveNixMods mods, WelveNixVisualElement element)
        {
            bool hasMod = mods.HasFlag(element.WelveNixMods);
            if (hasMod != element.ApplyNegativeMod)
            {
                element.ShowControl(true);
            }
            else
            {
                element.HideControl();
            }
        }
    }
}
