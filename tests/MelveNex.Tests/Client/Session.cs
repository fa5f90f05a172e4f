using System;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.Core.PrimalAppState;
using MelveNex.Player;
using MelveNex.Tests.Start;
using UnityEngine.StandIn;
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
            // The start installs the program's main-thread context; xunit's own awaits must not land there.
            SynchronizationContext previous = SynchronizationContext.Current;
            Assert.True(StandInServers.Running);
            _ = StartedProgram.MelveNexObject;
            SynchronizationContext.SetSynchronizationContext(previous);
            // A fresh session is online, whatever an earlier test left.
            if (PrimalOfflineModeState.Enabled) OfflineModeAPI.EnterOnlineMode();
        }

        public static void SignInAlice()
        {
            Start();
            Assert.True(Await(() => AuthorizationAPI.ManualLogin(Alice, AlicePassword, false)));
            SignedUserData.LoggedIn = true;
        }

        /// <summary>
        /// Starts the call on the program's main thread (this one, as the Player's) and runs frames, where
        /// the program's awaits continue, until it ends; 30 s at most. Its exception is rethrown.
        /// </summary>
        public static void Await(Func<Task> start)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            PlayerLoop.Install();
            try
            {
                Task task = start();
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (!task.IsCompleted)
                {
                    Assert.True(DateTime.UtcNow < deadline, "The task did not end within 30 s.");
                    Program.RunFrames(1);
                    Thread.Sleep(2);
                }

                task.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static T Await<T>(Func<Task<T>> start)
        {
            Task<T> task = null;
            Await(new Func<Task>(() => task = start()));
            return task.Result;
        }
    }
}
