using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MelveNex.Tests.Platforms
{
    /// <summary>
    /// The start as the mobile build (job M.60). The program's state is static and this process holds the desktop
    /// start, so the Player runs as a child process, built for Mobile, as a user would start it.
    /// </summary>
    public class MobileStartTests
    {
        [Fact]
        public void TheProgramStartsOnMobileAtTheLoginPanelAndHidesTheCameraSpeedSettings()
        {
            string servers = Environment.GetEnvironmentVariable("MELVENEX_SERVERS_STATE") ?? Path.Combine(Path.GetTempPath(), "melvenex-servers.env");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = TestData.RepositoryRoot };
            foreach (string argument in new[] { typeof(Player.Program).Assembly.Location, "--platform", "Mobile", "--servers", servers,
                         "--data", Directory.CreateTempSubdirectory("melvenex-mobile").FullName, "--frames", "10" })
                start.ArgumentList.Add(argument);
            using var player = Process.Start(start);
            player.StandardInput.Write("show popUp\nclick offline-start-button\nframes 20\nclick settings-button\nclick Settings\nshow settings-camera-look-speed\nquit\n");
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd() + player.StandardError.ReadToEnd();
            Assert.True(player.WaitForExit(120_000));

            Assert.DoesNotContain("[Exception]", output);
            // The login panel is on screen.
            Assert.Contains(Environment.NewLine + "popUp" + Environment.NewLine, output);
            Assert.DoesNotContain("(popUp is not displayed)", output);
            // The mobile layout leaves the camera speeds out of the settings (touch moves the camera).
            Assert.Contains("no element named settings-camera-look-speed", output);
        }
    }
}
