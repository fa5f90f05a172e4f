using System.Collections.Generic;
using System.IO;
using MelveNex.Player;
using UnityEngine;
using UnityEngine.StandIn;

namespace MelveNex.Tests.Start
{
    /// <summary>
    /// The program started once for the test run, as the Player starts it: pointed at the stand-in
    /// servers (its first frame signs in with a saved token, or fails to, against them), its scene is
    /// built (the start's Awake runs) and its first frames run, with the exceptions logged meanwhile kept.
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
            Debug.LogWritten += (type, text) =>
            {
                if (_starting && type == LogType.Exception) Exceptions.Add(text);
            };
            PlayerLoop.Install();
            _ = StandInServers.Running;
            var melveNex = PlayerScene.Build(Path.Combine(TestData.RepositoryRoot, "Assets"));
            Program.RunFrames(5);
            _starting = false;
            return melveNex;
        }
    }
}
