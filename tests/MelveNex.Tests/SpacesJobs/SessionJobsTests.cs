using System;
using System.IO;
using System.Linq;
using MelveNex.API.App.Routines;
using MelveNex.AppState;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using UnityEngine;
using Xunit;
using static MelveNex.Tests.SpacesJobs.SpacesInput;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SpacesJobs
{
    /// <summary>
    /// Jobs B.22 (restore the last session), A.7 (the user picture) and H.47 (mute during a live session), typed at the
    /// running program as alice.
    /// </summary>
    public class SessionJobsTests : IDisposable
    {
        private static AllSettings Applied => GlobalSettingsState.AppliedInstance;

        public SessionJobsTests() => SignInAlice();

        public void Dispose() => DeleteSeeded();

        private static void SignInAgain()
        {
            LogOutIfSignedIn();
            Lines($"type login-user {Alice}", $"type login-password {AlicePassword}", "click login-button");
            Until(() => SignedUserData.LoggedIn && !LoginPanelDisplayed, "signed in again");
        }

        /// <summary>Opens the space with the load button, with the given mods set for the load (the try's own call).</summary>
        private static void Load(SpaceMetaData space, WelveNixMods mods)
        {
            ListSpaces(space);
            Select(space);
            AppConfig.Mods[0] = mods;
            ClickLoadButton();
            Until(() => LoadedSpaces.IsLoaded(space) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space loaded", 60);
            OnTheMainThread(() => MelveNex.API.App.Routines.Mods.ModsAPI.ApplyMods());
        }

        /// <summary>Clicks a switch of the settings window and accepts, once the auto-apply has applied it.</summary>
        private static void SwitchSetting(string name, Func<bool> applied)
        {
            Lines("click settings-button", "click Settings");
            ClickIn(name, "switch");
            Until(applied, "the setting applied");
            Lines("click settings-accept-button");
        }

        [Fact]
        public void WithDefaultSettingsTheNextSignInRestoresTheSpaceOpenedBefore()
        {
            Assert.True(Applied.GUIContent.ShowPopUpWelcome.Value); // the default: no welcome window is assigned to show
            SpaceMetaData space = Seed("Restored");
            Load(space, WelveNixMods.BasicLicense);
            try
            {
                SignInAgain();
                Until(() => Show("popup-window-parent").Contains("Restore Session"), "the restore pop-up");

                Click("Restore");
                Until(() => LoadedSpaces.IsLoaded(space) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space restored", 60);
            }
            finally
            {
                SignInAgain(); // the spaces unloaded
            }
        }

        /// <summary>
        /// Picks a picture of the given size with add-user-picture, once, until the user's state holds it; with Basic mods
        /// for the click (the free licence may not push the user's own state).
        /// </summary>
        private static void AddUserPicture(int width)
        {
            string file = Path.Combine(TestData.Folder, $"user-{width}.png");
            File.WriteAllBytes(file, new Texture2D(width, 2).EncodeToPNG());
            string before = MelveNexHierarchy.UserSpace.SpaceState.ThumbnailAddress;
            int messages = UserLog.UserLogUpdates.Count; // the session's messages stay (the activity feed shows them)

            WithBasicMods(() =>
            {
                Lines("pick " + file, "click add-user-picture");
                Until(() => MelveNexHierarchy.UserSpace.SpaceState.ThumbnailAddress != before, "the picture uploaded");
                string address = MelveNexHierarchy.UserSpace.SpaceState.ThumbnailAddress;
                Until(() => SavedUserState().ThumbnailAddress == address, "the user's state saved");
                NothingLogged();
            });
            Assert.DoesNotContain(UserLog.UserLogUpdates.Skip(messages), u => u.UserMessage.Contains("User image file selection was canceled."));
        }

        [Fact]
        public void ThePictureAddedIsShownAtTheNextSignInAndOneClickPicksOnce()
        {
            int width = new System.Random().Next(10, 1000); // not the size of an earlier run's picture
            AddUserPicture(width);
            SignInAgain();
            AddUserPicture(width + 1);
            SignInAgain();

            Until(() => UIToolkitElements.UserImage[0].style.backgroundImage.value.texture?.width == width + 1, "the new picture shown");
        }

        [Fact]
        public void MutingTheMicrophoneDuringALiveSessionLeavesItRunning()
        {
            SpaceMetaData space = Seed("Live");
            SwitchSetting("settings-auto-collab-toggle", () => !Applied.Collab.AutoCollab.Value); // the session started by hand
            Load(space, WelveNixMods.BasicLicense);
            try
            {
                Lines("click collab-button", "click start-collab-button");
                Until(() => MultiplayerAPI.ConnectionStatus == MultiplayerConnectionStatus.Connected, "the live session");
                bool microphone = Applied.Collab.MicrophoneEnabled.Value;

                ClickIn("mute-microphone", "switch");
                Until(() => Applied.Collab.MicrophoneEnabled.Value != microphone, "the microphone setting applied");
                Lines("frames 30");

                Assert.Equal(MultiplayerConnectionStatus.Connected, MultiplayerAPI.ConnectionStatus);
            }
            finally
            {
                Lines("click stop-collab-button");
                SwitchSetting("settings-auto-collab-toggle", () => Applied.Collab.AutoCollab.Value);
                ClickUnloadButton();
                Until(() => !LoadedSpaces.AnySpaceIsLoaded, "the space unloaded");
            }
        }
    }
}
