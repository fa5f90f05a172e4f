using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Tests.API;
using UnityEngine.UIElements;
using Screen = MelveNex.Player.Screen;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Views
{
    /// <summary>
    /// Jobs whose views, templates and data files are under Assets/, typed at the running program: I.49 (the
    /// settings window's sliders), J.54 (Liquidpedia), D.31/D.32 (blocks added, their menu) and B.13 (unloading
    /// from the space inspector).
    /// </summary>
    public class ViewsJobsTests
    {
        [Fact]
        public void OpeningTheSettingsWindowKeepsTheSpeedsAndTheGuiDpi()
        {
            SignInAlice();

            Lines("click settings-button", "click Settings");
            var clock = Stopwatch.StartNew();
            Until(() => clock.Elapsed.TotalSeconds > 2, "the sliders bound and the settings applied (every second)");

            var applied = GlobalSettingsState.AppliedInstance;
            Assert.Equal((15f, 30f, 120), (applied.Camera.MoveSpeed.Value, applied.Camera.ZoomSpeed.Value, applied.Display.GUIReferenceDPI.Value));
            Lines("click settings-cancel-button");
        }

        /// <summary>
        /// On the mobile build the sign-in panel's button opens the Liquidpedia in the app (the desktop one opens the
        /// web docs). This process holds the desktop start, so the Player runs as a child process, as the user starts it.
        /// </summary>
        [Fact]
        public void TheSignInPanelsLiquidpediaButtonOpensItsEntriesOnMobile()
        {
            string servers = Environment.GetEnvironmentVariable("MELVENEX_SERVERS_STATE") ?? Path.Combine(Path.GetTempPath(), "melvenex-servers.env");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = TestData.RepositoryRoot };
            string data = Directory.CreateTempSubdirectory("melvenex-liquidpedia").FullName;
            foreach (string argument in new[] { typeof(Player.Program).Assembly.Location, "--platform", "Mobile", "--servers", servers, "--data", data })
                start.ArgumentList.Add(argument);
            using var player = Process.Start(start);
            player.StandardInput.Write("click liquidpedia-button-signin\nframes 5\nshow liquidpedia-window\nquit\n");
            player.StandardInput.Close();
            string shown = player.StandardOutput.ReadToEnd();
            Assert.True(player.WaitForExit(120_000));

            Assert.DoesNotContain("Trying to load liquidpedia", shown);
            Assert.Contains("item-label: WelveNix", shown);
            Assert.Contains("entry-title: WelveNix", shown);
        }

        /// <summary>The seeded space opened as the load button opens it, with the job run with Basic mods (this call only).</summary>
        private static void InAnOpenedSpace(Action<MelveNexSpace> job)
        {
            MelveNexSpace space = ApiSession.OpenSeededSpace(withWell: false);
            WithBasicMods(() => job(space));
        }

        private static void AddBlock(MelveNexSpace space, string type)
        {
            int blocks = space.LinkedAnnotation?.Blocks.Count ?? 0;
            Lines("click annotation-inspector-add-block", $"click annotation-inspector-add-{type}-block");
            Until(() => space.LinkedAnnotation?.Blocks.Count == blocks + 1, $"a {type} block added");
        }

        [Fact]
        public void TheViewAndImageBlockButtonsShowTheirBlocks() => InAnOpenedSpace(space =>
        {
            AddBlock(space, "view");
            AddBlock(space, "image");

            Until(() => Show("annotation-inspector-blocks-new").Contains("ViewBlockControl")
                        && Show("annotation-inspector-blocks-new").Contains("ImageBlockControl"), "both blocks shown in the inspector");
            Assert.DoesNotContain(Logged, text => text.Contains("NullReferenceException") || text.Contains("Failed to add block"));
        });

        [Fact]
        public void ABlocksMenuMovesAndDeletesIt() => InAnOpenedSpace(space =>
        {
            AddBlock(space, "note");
            AddBlock(space, "note");
            var first = space.LinkedAnnotation.Blocks.First();
            var added = space.LinkedAnnotation.Blocks.Last();

            // The menu of the block just added, shown in the selected block's panel.
            Assert.True(Screen.IsDisplayed(Screen.Find("selected-block-simple-panel").Q("more-options-button")));
            ClickIn("selected-block-simple-panel", "more-options-button");
            Lines("click MoveUp");
            Until(() => added.Order == 0 && first.Order == 1, "the added block moved up");
            ClickIn("selected-block-simple-panel", "more-options-button");
            Lines("click Delete");
            Until(() => space.LinkedAnnotation.Blocks.Count == 1, "a block deleted");

            Assert.Same(first, space.LinkedAnnotation.Blocks.Single());
        });

        [Fact]
        public void TheSpaceInspectorsRemoveButtonUnloadsTheSpace()
        {
            MelveNexSpace space = ApiSession.OpenSeededSpace(withWell: false);

            Lines("click project-button-remove");
            Until(() => !LoadedSpaces.IsLoaded(space.MetaData), "the space unloaded");
        }
    }
}
