using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MelveNex.Tests.XR
{
    /// <summary>
    /// The start on the XR platform. The program's state is static and this process holds the desktop start
    /// (StartedProgram), so the Player runs as a child process, built for XR, as a user would start it.
    /// </summary>
    public class XRStartTests
    {
        [Fact]
        public void TheProgramStartsOnXRWithTheMixedRealityDocumentsAndPanels()
        {
            string servers = Environment.GetEnvironmentVariable("MELVENEX_SERVERS_STATE") ?? Path.Combine(Path.GetTempPath(), "melvenex-servers.env");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = TestData.RepositoryRoot };
            foreach (string argument in new[] { typeof(Player.Program).Assembly.Location, "--platform", "XR", "--servers", servers,
                         "--data", Directory.CreateTempSubdirectory("melvenex-xr").FullName, "--frames", "10" })
                start.ArgumentList.Add(argument);
            using var player = Process.Start(start);
            player.StandardInput.Write("show xr-dropdown-panel-parent\nquit\n");
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd() + player.StandardError.ReadToEnd();
            Assert.True(player.WaitForExit(60_000));

            Assert.DoesNotContain("[Exception]", output);
            // MixedRealityGUI stays on (off XR it turns itself off) and its panels raise no error.
            Assert.DoesNotContain("MixedRealityGUI", output);
            // The guide's section dropdowns sit in the MixedReality dropdown panel's document.
            Assert.Contains("xr-dropdown-panel-parent" + Environment.NewLine + "  section-dropdown-panel", output);
        }
    }
}
