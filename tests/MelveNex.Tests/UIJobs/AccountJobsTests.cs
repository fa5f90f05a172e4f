/*
 * Drives the running program's login and user panels with typed lines, waits with Until for each
 * job's end state, and then checks sign-in flags, applied mods and shown texts. xUnit builds a new
 * instance for every test, so the constructor's TypedInput.Start and LogOutIfSignedIn run before
 * each job. Most tests end with NothingLogged.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.UIJobs
{
    /// <summary>
    /// Jobs A.1 (sign in from the login panel), A.5 (log out), A.8 (work offline) and N.61 (the activity feed), typed at the
    /// running program.
    /// </summary>
    public class AccountJobsTests
    {
        public AccountJobsTests()
        {
            TypedInput.Start();
            LogOutIfSignedIn();
        }

        [Fact]
        public void SigningInFromTheLoginPanelShowsTheUserWithTheFreeLicence()
        {
            Lines($"type login-user {Alice}", $"type login-password {AlicePassword}", "click login-button");
            // Both conditions are waited for together, so the asserts below run only after the
            // login panel has gone.
            Until(() => SignedUserData.LoggedIn && !LoginPanelDisplayed, "signed in from the login panel");

            Assert.Contains("Alice Tester", Show("user-name-label"));
            // A plain sign-in must leave the free licence applied without Basic access.
            Assert.True(AppConfig.AppliedMods.HasFlag(WelveNixMods.FreeLicense));
            Assert.False(AppConfig.AppliedMods.HasFlag(WelveNixMods.BasicAccess));
            NothingLogged();
        }

        [Fact]
        public void ANameWithTwoSpacesInARowShowsTheInitialsOfItsWords()
        {
            Lines("type login-user carol@melvenex.test", "type login-password carol-test-1", "click login-button");
            // The initials are checked inside the wait, so a label that updates a frame after
            // LoggedIn turns true still passes.
            Until(() => SignedUserData.LoggedIn && Show("user-initials").Contains("CA"), "carol signed in, her initials shown");
            NothingLogged();
        }

        [Fact]
        public void TheActivityFeedListsTheSessionsMessagesAndShowsTheNewestOnItsLine()
        {
            Lines($"type login-user {Alice}", $"type login-password {AlicePassword}", "click login-button");
            Until(() => SignedUserData.LoggedIn && Show("log-list").Contains("Logged in."), "the sign-in's message listed");

            Assert.Contains("Logging in...", Show("log-list"));
            // Index 0 is taken as the newest message, which the single message line must show.
            Assert.Contains(UserLog.InterfaceLogMessages[0].UserMessage, Show("user-message-text-field"));
        }

        [Fact]
        public void AnEmptyPasswordIsRefusedAndTheLoginPanelShowsWhy()
        {
            // The password line ends after its space, so the field is typed empty.
            Lines($"type login-user {Alice}", "type login-password ", "click login-button");
            Until(() => AllLogged.Contains("Login failed."), "the refused sign-in");

            Assert.False(SignedUserData.LoggedIn);
            Assert.True(LoginPanelDisplayed);
            Assert.Contains(NetworkData.LoginResponseMessage, Show("login-failure-message"));
            // Contains with an empty string always passes, so this guards the check above.
            Assert.False(string.IsNullOrEmpty(NetworkData.LoginResponseMessage));
        }

        [Fact]
        public void LoggingOutFromTheUserPanelReturnsToTheLoginPanel()
        {
            SignInAlice();

            Lines("click network-button", "click user-log-out-button");
            // LoggingOut is also waited out, so the token check below does not run mid-logout.
            Until(() => !SignedUserData.LoggedIn && !SignedUserData.LoggingOut && LoginPanelDisplayed, "logged out");

            Assert.True(string.IsNullOrEmpty(NetworkData.RefreshToken));
            NothingLogged();
        }

        [Fact]
        public void WorkingOfflineFromTheLoginPanelLeavesItReadOnly()
        {
            Lines($"type login-user {Alice}", "click offline-start-icon-button");
            Until(() => PrimalOfflineModeState.Enabled && !LoginPanelDisplayed, "offline mode");

            Assert.False(SignedUserData.LoggedIn);
            Assert.Contains("Offline", Show("connection-status"));
            // The typed user name is kept even though no sign-in happened.
            Assert.Equal(Alice, NetworkData.UserName);
            NothingLogged();
        }
    }
}
