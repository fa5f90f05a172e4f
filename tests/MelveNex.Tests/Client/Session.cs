using System;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.Core.PrimalAppState;
using MelveNex.Tests.Start;
using Xunit;

namespace MelveNex.Tests.Client
{
    /// <summary>
    /// The started program pointed at the stand-in servers, the test's thread as its main thread, and a
    /// held account signed in through the program's own sign-in (AuthorizationAPI.ManualLogin), marked
    /// signed in as the login's OnLogin does.
    /// </summary>
    internal static class Session
    {
        public const string Alice = "alice@melvenex.test";
        public const string AlicePassword = "alice-test-1";

        public static void Start()
        {
            Assert.True(StandInServers.Running);
            _ = StartedProgram.MelveNexObject;
            // A fresh session is online, whatever an earlier test left.
            if (PrimalOfflineModeState.Enabled) OfflineModeAPI.EnterOnlineMode();
        }

        public static void SignInAlice()
        {
            Start();
            Assert.True(Await(() => AuthorizationAPI.ManualLogin(Alice, AlicePassword, false)));
            SignedUserData.LoggedIn = true;
        }

        /// <summary>The call run on the program's frames until it ends (StartedProgram.Run).</summary>
        public static void Await(Func<Task> start) => StartedProgram.Run(start);

        public static T Await<T>(Func<Task<T>> start) => StartedProgram.Run(start);
    }
}
