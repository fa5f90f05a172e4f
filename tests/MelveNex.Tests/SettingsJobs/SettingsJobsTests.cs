using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Tests.Start;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SettingsJobs
{
    /// <summary>
    /// Jobs I.49/I.50 (settings changed and saved while another caller saves) and I.51 with L.56 (developer mode and
    /// the Super menu), typed at the running program. This area's process starts the program here, after the log is
    /// listened to, so that what the start logs is kept.
    /// </summary>
    public class SettingsJobsTests
    {
        private static readonly ConcurrentQueue<string> LoggedSinceTheStart = new ConcurrentQueue<string>();

        private static AllSettings Applied => GlobalSettingsState.AppliedInstance;

        static SettingsJobsTests()
        {
            Debug.LogWritten += (type, text) => LoggedSinceTheStart.Enqueue(text);
            _ = StartedProgram.MelveNexObject;
        }

        [Fact]
        public void SavesAtTheStartAndAtOnceFollowOneAnotherAndTheFileHoldsBoth()
        {
            SignInAlice();
            // At the start both gizmo controls adopt the gizmo the first apply restored, and each saves it.
            Until(() => GlobalSettingsState.EverApplied
                        && UIToolkitElements.GizmoQuickBarControlQB.ActiveGizmoType == TransformGizmoAPI.ActiveTransformGizmoType
                        && UIToolkitElements.GizmoQuickBarControlInspector.ActiveGizmoType == TransformGizmoAPI.ActiveTransformGizmoType,
                "both gizmo controls on the restored gizmo");
            Assert.DoesNotContain(LoggedSinceTheStart, text => text.Contains("Settings are already being saved"));

            Lines("click settings-button", "click Settings");
            bool monitor = !Applied.GUIContent.ShowPerformanceMonitor.Value;
            Lines("click settings-performance-monitor-toggle");
            Until(() => Applied.GUIContent.ShowPerformanceMonitor.Value == monitor, "the setting applied");

            // Accept, then a gizmo button clicked at once (its control in the inspector, the one shown): two saves that follow one another.
            Lines("click settings-accept-button", "click scale-gizmo-button");

            // The gizmo the controls end on (the clicked one, or the active one a control's poll puts back) and the
            // accepted setting are both in the file.
            Until(() => Saved()?.GUIContent.ShowPerformanceMonitor.Value == monitor
                        && Saved()?.GUIContent.LastSelectedTransformGizmo.Value == TransformGizmoAPI.ActiveTransformGizmoType,
                "the file holding the accepted setting and the gizmo");
            NothingLogged();
        }

        [Fact]
        public void DeveloperModeShowsTheSuperMenuWithTheSuperLicenceOnly()
        {
            SignInAlice();
            Assert.False(SuperMenuInDeveloperMode());

            string token = NetworkData.IdToken;
            OnTheMainThread(() => SignedUserData.ParseAllFieldsFromToken(TokenWithLicence("super")));
            try
            {
                Assert.True(SuperMenuInDeveloperMode());
            }
            finally
            {
                OnTheMainThread(() =>
                {
                    SignedUserData.ParseAllFieldsFromToken(token);
                    ModsAPI.ApplyMods();
                });
            }
            Assert.False(AppConfig.AppliedMods.HasFlag(WelveNixMods.Super));
        }

        /// <summary>Whether the settings button's menu holds the Super menu while developer mode is on (switched back off after).</summary>
        private static bool SuperMenuInDeveloperMode()
        {
            Lines("click settings-button", "click Settings");
            Lines("click settings-dev-mode-toggle");
            Until(() => Applied.GUIContent.DeveloperMode.Value, "developer mode applied");
            Lines("click settings-button");
            bool shown = Displayed("Super");
            Lines("click Settings");
            Lines("click settings-dev-mode-toggle");
            Until(() => !Applied.GUIContent.DeveloperMode.Value && !AppConfig.AppliedMods.HasFlag(WelveNixMods.Developer), "developer mode off");
            return shown;
        }

        /// <summary>The signed-in user's id token with the licence claim set (this test's own call: no account has one).</summary>
        private static string TokenWithLicence(string licence)
        {
            string claims = JsonConvert.SerializeObject(new System.Collections.Generic.Dictionary<string, string>
            {
                ["sub"] = SignedUserData.UserSpaceID,
                ["name"] = SignedUserData.DisplayedName,
                ["signInNames.emailAddress"] = SignedUserData.Email,
                ["extension_license"] = licence,
            });
            return "none." + Convert.ToBase64String(Encoding.UTF8.GetBytes(claims)) + ".none";
        }

        /// <summary>The settings file as saved; null while a save is writing it.</summary>
        private static AllSettings Saved()
        {
            try
            {
                return JsonConvert.DeserializeObject<AllSettings>(File.ReadAllText(SettingsSerializer.JsonFilePath));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
