using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Threading;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.PrimalAppState;
using MelveNex.Player;
using Screen = MelveNex.Player.Screen;
using MelveNex.Tests.Start;
using MelveNex.API.User;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Tests.API;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace MelveNex.Tests.UIJobs
{
    /// <summary>
    /// The user at the running program: the Player's typed lines (click, type, show, frames) run through
    /// Program.Execute on the program started once for the test run, pointed at the stand-in servers first.
    /// </summary>
    internal static class TypedInput
    {
        public const string Alice = "alice@melvenex.test";
        public const string AlicePassword = "alice-test-1";

        /// <summary>The errors and exceptions the program logged since the last Start.</summary>
        public static readonly List<string> Logged = new List<string>();

        /// <summary>Everything the program logged since the last Start.</summary>
        public static readonly List<string> AllLogged = new List<string>();

        static TypedInput()
        {
            Debug.LogWritten += (type, text) =>
            {
                AllLogged.Add(text);
                if (type == LogType.Exception || type == LogType.Error) Logged.Add(text);
            };
        }

        /// <summary>The program on the stand-in servers; the servers are set before the start's Awake.</summary>
        public static void Start()
        {
            Assert.True(StandInServers.Running);
            _ = StartedProgram.MelveNexObject;
            Logged.Clear();
            AllLogged.Clear();
        }

        /// <summary>Runs the action on the program's main thread, as the Player's main thread (StartedProgram.Call).</summary>
        public static void OnTheMainThread(Action action) => StartedProgram.Call(action);

        /// <summary>
        /// Runs one typed line as the Player does, on the program's main-thread context as the Player's main thread
        /// (a handler's async void must not start under xunit's context: xunit waits for each to end), and returns what it wrote.
        /// </summary>
        public static string Line(string line)
        {
            var written = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(written);
            try
            {
                OnTheMainThread(() => Assert.True(Program.Execute(line)));
            }
            finally
            {
                Console.SetOut(console);
            }
            return written.ToString();
        }

        /// <summary>Types the lines one after another; fails on an element the screen does not hold.</summary>
        public static void Lines(params string[] lines)
        {
            foreach (string line in lines)
            {
                string output = Line(line);
                Assert.DoesNotContain("no element named", output);
                Assert.DoesNotContain("takes no typing", output);
            }
        }

        /// <summary>No error or exception logged since the start of the test (they are shown when there are).</summary>
        public static void NothingLogged() => Assert.True(Logged.Count == 0, string.Join("\n---\n", Logged));

        public static string Show(string name) => Line("show " + name);

        /// <summary>Whether the named element is on screen (it and all its parents displayed).</summary>
        public static bool Displayed(string name)
        {
            string shown = Show(name);
            return !shown.StartsWith("(") && !shown.StartsWith("no element");
        }

        /// <summary>The login panel ("popUp", UIToolkitElements.SigninWindow) is on screen.</summary>
        public static bool LoginPanelDisplayed =>
            Screen.Roots.Any(r => r.Contains(UIToolkitElements.SigninWindow)) && Screen.IsDisplayed(UIToolkitElements.SigninWindow);

        /// <summary>
        /// Lets frames run (with real time passing, for the servers and delays) until the condition holds; frameMs is the
        /// time each frame waits (the Player's own pace is 16 ms).
        /// </summary>
        public static void Until(Func<bool> condition, string what, double seconds = 20, int frameMs = 5)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, $"timed out waiting for: {what}; logged: {string.Join(" | ", Logged.Take(5))}");
                Line("frames 1");
                Thread.Sleep(frameMs);
            }
        }

        /// <summary>
        /// Clicks the load button once it is enabled, as the user waits for it: the program enables it on a 200 ms tick when
        /// no space is loaded or loading (a click on it disabled does nothing).
        /// </summary>
        public static void ClickLoadButton()
        {
            Button button = UIToolkitElements.LoadSpaceButton.Button;
            Until(() => button.pickingMode == PickingMode.Position && !button.ClassListContains("unity-disabled"), "the load button enabled");
            Lines("click load-project-button");
        }

        /// <summary>The opened space unloaded by the unload button its inspector shows: the space's own (its load selected it), or its row's (polled every 200 ms).</summary>
        public static void ClickUnloadButton()
        {
            Until(() => Displayed("project-button-remove") || Displayed("meta-unload-space-button"), "an unload button shown");
            Lines("click " + (Displayed("project-button-remove") ? "project-button-remove" : "meta-unload-space-button"));
        }

        /// <summary>Alice signed in from the login panel (logging out whoever is signed in first).</summary>
        public static void SignInAlice()
        {
            Start();
            if (SignedUserData.LoggedIn && SignedUserData.Email == Alice && !PrimalOfflineModeState.Enabled) return;
            LogOutIfSignedIn();
            Lines($"type login-user {Alice}", $"type login-password {AlicePassword}", "click login-button");
            Until(() => SignedUserData.LoggedIn && !LoginPanelDisplayed, "signed in from the login panel");
        }

        /// <summary>Back at the login panel: logs out from the user panel, or opens the login panel when offline.</summary>
        public static void LogOutIfSignedIn()
        {
            if (!SignedUserData.LoggedIn && LoginPanelDisplayed) return;
            Lines("click network-button", SignedUserData.LoggedIn ? "click user-log-out-button" : "click user-panel-login-button");
            Until(() => !SignedUserData.LoggedIn && !SignedUserData.LoggingOut && LoginPanelDisplayed, "back at the login panel");
        }

        public const string OtherSpaceName = "Other space";

        /// <summary>
        /// Alice's spaces as an earlier session left them: the API area's seeded space (a mesh, a well, its content
        /// meta and state) and, listed first, another one. Creating spaces needs Basic mods: set for this call only.
        /// </summary>
        public static SpaceMetaData SeedSpaces()
        {
            SpaceMetaData seeded = ApiSession.SeedSpace();
            WelveNixMods saved = AppConfig.Mods[0];
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;
            ApiSession.Run(async () =>
            {
                await UserAPI.TempNewSpace();
                UserAPI.TempNewSpaceMetaData.AvailableProjectItem.Name = OtherSpaceName;
                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(UserAPI.TempNewSpaceMetaData);
            });
            AppConfig.Mods[0] = saved;
            return seeded;
        }

        public const WelveNixMods BasicWithoutLiveSession = WelveNixMods.BasicLicense & ~WelveNixMods.LiveSession;

        /// <summary>
        /// Runs the rest of a job that writes (load, edit) with Basic mods applied, for this call only: the free licence
        /// has no PushingStates. Set after the space's selection (it applies the licence's mods); re-applied after.
        /// Without LiveSession: a load would push the user's workspace state, which every later sign-in on the free licence applies and refuses.
        /// What the free licence logged before (the sign-in's refused state) is cleared: the job is checked alone.
        /// </summary>
        public static void WithBasicMods(Action job)
        {
            Logged.Clear();
            WelveNixMods saved = AppConfig.Mods[0];
            AppConfig.Mods[0] = BasicWithoutLiveSession;
            try
            {
                job();
            }
            finally
            {
                AppConfig.Mods[0] = saved;
                OnTheMainThread(() => MelveNex.API.App.Routines.Mods.ModsAPI.ApplyMods());
            }
        }

        /// <summary>Clicks the named element as the Player's "click" does, for names with spaces (menu rows).</summary>
        public static void Click(string name)
        {
            var element = Screen.Find(name);
            Assert.True(element != null, $"no element named {name}");
            OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(element));
            Line("frames 1");
        }

        /// <summary>Clicks the element inside the named one (e.g. a switch inside its settings row), as the pointer on it.</summary>
        public static void ClickIn(string name, string inner)
        {
            var outer = Screen.Find(name);
            Assert.NotNull(outer);
            var target = outer.Q(inner);
            Assert.NotNull(target);
            OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(target));
            Line("frames 1");
        }
    }
}
