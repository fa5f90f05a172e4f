using System.IO;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.UIJobs
{
    /// <summary>
    /// Jobs I.49/I.50 (change a display setting, save, cancel, restore defaults), L.57 (the uber tests' run button and its access check), typed at the running program.
    /// </summary>
    public class SettingsAndHelpJobsTests
    {
        private static AllSettings Applied => GlobalSettingsState.AppliedInstance;
        private static AllSettings Saved => JsonSavedSettings();

        public SettingsAndHelpJobsTests()
        {
            SignInAlice();
            Lines("click settings-button", "click Settings");
            Assert.True(Displayed("general-settings"));
        }

        private static AllSettings JsonSavedSettings()
        {
            var loading = SettingsSerializer.Load();
            Until(() => loading.IsCompleted, "the saved settings read");
            return loading.Result;
        }

        [Fact]
        public void TheRunAllUberTestsButtonIsRefusedWithoutSuperAccess()
        {
            var refused = Record.Exception(() => Lines("click run-all-uber-tests-button"));

            Assert.Contains("Running tests from console requires super access.", refused?.Message + string.Join("|", Logged));
            Assert.False(AppConfig.AppliedMods.HasFlag(WelveNixMods.Super));
        }
    }
}
