using System.Collections.Generic;
using System.IO;
using MelveNex.Player;
using UnityEngine;
using UnityEngine.StandIn;

namespace MelveNex.Tests.Start
{
    /// <summary>
    /// The program started once for the test run, as the Player starts it: its scene is built (the
    /// start's Awake runs) and its first frames run, with the exceptions logged meanwhile kept.
    /// </summary>
    public static class StartedProgram
    {
        public static readonly List<string> Exceptions = new List<string>();
        public static readonly GameObject MelveNexObject = Start();

        private static GameObject Start()
        {
            _ = TestData.Folder;
            Debug.LogWritten += (type, text) =>
            {
                if (type == LogType.Exception) Exceptions.Add(text);
            };
            PlayerLoop.Install();
            var melveNex = PlayerScene.Build(Path.Combine(TestData.RepositoryRoot, "Assets"));
            Program.RunFrames(5);
            return melveNex;
        }
    }
}
