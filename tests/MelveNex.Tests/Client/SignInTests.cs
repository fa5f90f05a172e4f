using System.Reflection;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using Xunit;

namespace MelveNex.Tests.Client
{
    /// <summary>Job A.1 (sign in) and the licence the stand-in gives: always the free one.</summary>
    public class SignInTests
    {
        public SignInTests()
        {
            Session.Start();
        }

        [Fact]
        public void AHeldAccountSignsInAndItsTokenCarriesTheUser()
        {
            bool signedIn = Session.Await(() => AuthorizationAPI.ManualLogin(Session.Alice, Session.AlicePassword, false));

            Assert.True(signedIn);
            Assert.Equal("Credentials accepted.", NetworkData.LoginResponseMessage);
            Assert.Equal(Session.Alice, SignedUserData.Email);
            Assert.Equal("Alice Tester", SignedUserData.DisplayedName);
            Assert.False(string.IsNullOrEmpty(NetworkData.RefreshToken));
            Assert.Equal("Bearer", NetworkData.Client.DefaultRequestHeaders.Authorization?.Scheme);
        }

        [Fact]
        public void AWrongPasswordIsRefusedAndLeavesTheUserSignedOut()
        {
            AuthorizationAPI.LogOut();

            bool signedIn = Session.Await(() => AuthorizationAPI.ManualLogin(Session.Alice, "not-the-password", false));

            Assert.False(signedIn);
            Assert.False(SignedUserData.LoggedIn);
            Assert.Equal("Invalid username or password.", NetworkData.LoginResponseMessage);
            Assert.Null(NetworkData.Client.DefaultRequestHeaders.Authorization);
        }

        [Fact]
        public void AfterSignInTheLicenceCheckLeavesTheFreeLicencesMods()
        {
            Session.SignInAlice();
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;

            // As OnLogin goes on, on the main thread (a change of mods starts automatic collaboration, an endless async
            // void loop that xunit would wait for on its own context): the licence check, then the mods of the licence
            // the gateway's token carries (none: refused, so the free one) on the Player's desktop.
            Session.Await(async () =>
            {
                Assert.True(await AuthorizationAPI.CheckIfLicenseAndTokenMatch());
                ModsAPI.ApplyMods();
            });

            Assert.Equal("", SignedUserData.License);
            Assert.Equal(WelveNixMods.FreeLicense | WelveNixMods.PreventsMemberOnlyMenu, AppConfig.AppliedMods);
        }
    }
}
