using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Debug = UnityEngine.Debug;

namespace MelveNex.Tests.Start
{
    /// <summary>
    /// The program started once for the test run, as the Player starts it: pointed at the stand-in
    /// servers (its first frame signs in with a saved token, or fails to, against them), its scene is
    /// built (the start's Awake runs) and its first frames run, with the exceptions logged meanwhile kept.
    /// The test's thread keeps xunit's context: xunit waits on it for its own continuations and for every
    /// async void a test starts, so the program's calls run on frames through Run.
    /// </summary>
    public static class StartedProgram
    {
        /// <summary>The exceptions logged while the program started (its Awake and first frames).</summary>
        public static readonly List<string> Exceptions = new List<string>();
        private static bool _starting = true;
        public static readonly GameObject MelveNexObject = Start();

        private static GameObject Start()
        {
            _ = TestData.Folder;
            SynchronizationContext previous = SynchronizationContext.Current;
            Debug.LogWritten += (type, text) =>
            {
                if (_starting && type == LogType.Exception) Exceptions.Add(text);
            };
            PlayerLoop.Install();
            _ = StandInServers.Running;
            var melveNex = PlayerScene.Build(Path.Combine(TestData.RepositoryRoot, "Assets"));
            Program.RunFrames(5);
            _starting = false;
            SynchronizationContext.SetSynchronizationContext(previous);
            return melveNex;
        }

        /// <summary>
        /// Starts the call on the program's main thread (this one, as the Player's) and runs frames, where its
        /// awaits continue, until it ends (30 s at most); its exception is rethrown. The caller's context is put back.
        /// </summary>
        public static T Run<T>(Func<Task<T>> start)
        {
            _ = MelveNexObject;
            SynchronizationContext previous = SynchronizationContext.Current;
            PlayerLoop.Install();
            try
            {
                Task<T> task = start();
                var clock = Stopwatch.StartNew();
                while (!task.IsCompleted && clock.Elapsed.TotalSeconds < 30)
                {
                    Program.RunFrames(1);
                    Thread.Sleep(10);
                }

                Assert.True(task.IsCompleted, "the task did not end within 30 s");
                return task.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void Run(Func<Task> start) => Run(async () =>
        {
            await start();
            return true;
        });

        /// <summary>
        /// Calls into the program on its main thread. A program call that starts an async void (a button's handler;
        /// ApplyMods starts the automatic-collaboration loop, which runs for the app's life) must not start under
        /// xunit's AsyncTestSyncContext: xunit waits for every async void started in a test to end, and the host hangs.
        /// </summary>
        public static void Call(Action action) => Run(() =>
        {
            action();
            return Task.CompletedTask;
        });
    }
}
