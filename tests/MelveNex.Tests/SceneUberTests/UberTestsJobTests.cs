using System;
using System.Collections.Generic;
using System.IO;
using MelveNex.Core.Data;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.Authorization;
using MelveNex.Tests.UIJobs;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SceneUberTests
{
    /// <summary>
    /// Job 57: the in-app uber tests run from the settings button against the stand-ins. In an area of its own: the
    /// runner can be neither awaited nor stopped, and goes on signing its test accounts in and out after the test.
    /// </summary>
    public class UberTestsJobTests
    {
        [Fact]
        public void TheRunAllButtonRunsTheUberTestsOneAfterAnotherAgainstTheStandIns()
        {
            TypedInput.Start();
            // The README's start runs from the repository root, where the test config's default data folder lies.
            Directory.SetCurrentDirectory(TestData.RepositoryRoot);
            // Super mods for this call only, given again when the tests' own sign-ins apply the licence's mods (as a
            // try gives its mods line again).
            Action super = () =>
            {
                if (!AppConfig.AppliedMods.HasFlag(WelveNixMods.Super)) FeaturesModsInterface.ApplyMods(WelveNixMods.SuperLicense);
            };
            var signedIn = new HashSet<string>();
            string Report(int test) => Path.Combine(UnityEngine.Application.persistentDataPath, "TestReports", $"UberTest{test}", $"UberTest{test}.md");
            string report = Report(0);
            AppConfig.ModsAppliedEvent += super;
            try
            {
                OnTheMainThread(super);
                Lines("click settings-button", "click Settings", "click run-all-uber-tests-button");
                Until(() =>
                {
                    signedIn.Add(SignedUserData.Email);
                    return File.Exists(report) && File.Exists(Report(1));
                }, "UberTest0 and UberTest1 reported", 300, frameMs: 16); // the Player's pace: the uber tests count frames
            }
            finally
            {
                AppConfig.ModsAppliedEvent -= super;
            }

            Assert.Contains("tester.basic@accounts.example", signedIn);
            Assert.DoesNotContain(Logged, l => l.Contains(nameof(TypeInitializationException)));
            // UberTest0 ran to its end through the quick bar, the importer and the offline start: its space was made
            // and deleted again (the screenshot checks fail: no accepted image hashes, and the stand-in draws nothing).
            string text = File.ReadAllText(report);
            Assert.Contains("PASSED NewSpaceAvailableBeforeCleanup", text);
            Assert.Contains("PASSED NewSpaceUnavailableAfterCleanup", text);
        }
    }
}
