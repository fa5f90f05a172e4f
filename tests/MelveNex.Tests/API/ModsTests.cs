/*
 * Checks which mod flags ModsAPI settles on for the signed-in test user: the free-licence set plus
 * PreventsMemberOnlyMenu, named FreeOnDesktop below. One test applies mods with developer mode on
 * while Mods[0] holds the Basic licence, one goes offline and back online, and one selects another
 * user's space meta and then resets the selection. Each compares AppConfig.AppliedMods with an
 * exact flag set, so one extra or missing flag fails it.
 */
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.Selection;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using Xunit;

namespace MelveNex.Tests.API
{
    /// <summary>ModsAPI.ApplyMods on the Player's platform (the desktop, the mods' Windows case) for alice's free licence.</summary>
    public class ModsTests
    {
        private const WelveNixMods FreeOnDesktop = WelveNixMods.FreeLicense | WelveNixMods.PreventsMemberOnlyMenu;

        [Fact]
        public void FreeLicenceGetsTheDesktopRestrictionAndDeveloperModeNeedsAnUnlockingLicence()
        {
            ApiSession.SignInAlice();
            // During the apply, Mods[0] holds Basic and developer mode is on, yet the expected
            // result is still FreeOnDesktop.
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;
            GlobalSettingsState.AppliedInstance.GUIContent.DeveloperMode.Value = true;
            try
            {
                ApiSession.Call(ModsAPI.ApplyMods);
            }
            finally
            {
                // Developer mode is a shared setting, so it is switched off again even if the
                // apply throws. Mods[0] is left as Basic.
                GlobalSettingsState.AppliedInstance.GUIContent.DeveloperMode.Value = false;
            }

            Assert.Equal(FreeOnDesktop, AppConfig.AppliedMods);
        }

        [Fact]
        public void OfflineModePreventsLoginAndKeepsOnlyTheAvailableSpaces()
        {
            ApiSession.SignInAlice();
            ApiSession.Call(OfflineModeAPI.EnterOfflineMode);
            Assert.Equal(WelveNixMods.AvailableSpaces | WelveNixMods.PreventsMemberOnlyMenu | WelveNixMods.PreventsLogin, AppConfig.AppliedMods);

            ApiSession.Call(OfflineModeAPI.EnterOnlineMode);
            // Waits for the offline state to read disabled before comparing, so the check sees the
            // mods applied after the return online.
            ApiSession.Until(() => !PrimalOfflineModeState.Enabled);
            Assert.Equal(FreeOnDesktop, AppConfig.AppliedMods);
        }

        [Fact]
        public void AGuestInAnotherUsersSpaceLosesTheRightToAnnotate()
        {
            ApiSession.SignInAlice();
            var bobsSpace = new SpaceMetaData(new AvailableProjectItem("Bob's", "bobs-space", "bob@melvenex.test", "713245242705494187eabd24af9cabe6", "2026-01-01"));

            ApiSession.Run(() => SelectionAPI.SelectSpaceMeta(bobsSpace));
            // The & ~ keeps every FreeOnDesktop flag except SpaceAnnotation, so the guest loses
            // exactly that one right.
            Assert.Equal(FreeOnDesktop & ~WelveNixMods.SpaceAnnotation, AppConfig.AppliedMods);

            ApiSession.Run(SelectionAPI.ResetSelection);
            // Mods are applied again after the reset before the full set is expected back.
            ApiSession.Call(ModsAPI.ApplyMods);
            Assert.Equal(FreeOnDesktop, AppConfig.AppliedMods);
        }
    }
}
