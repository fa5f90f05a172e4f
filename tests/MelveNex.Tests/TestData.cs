using System;
using System.IO;
using System.Runtime.CompilerServices;
using MelveNex.Core.Data;
using UnityEngine;
using UnityEngine.StandIn;

namespace MelveNex.Tests
{
    /// <summary>
    /// Points Application.persistentDataPath at one fresh folder for the whole test run, before
    /// any class of the program reads it into a static.
    /// </summary>
    public static class TestData
    {
        public static readonly string RepositoryRoot = FindRepositoryRoot();

        /// <summary>
        /// Two folders above this file, wherever the test binaries are built.
        /// </summary>
        private static string FindRepositoryRoot([CallerFilePath] string thisFile = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", ".."));

        public static readonly string Folder = Init();

        private static string Init()
        {
            var folder = Path.Combine(Path.GetTempPath(), "MelveNexTests-" + Guid.NewGuid().ToString("N"));
            Application.PersistentDataPathOverride = folder;
            AssetFolder.Install(Path.Combine(RepositoryRoot, "Assets"));
            // As the start does on a desktop player, before any setting is built.
            AppConfig.Platform = Platform.Desktop;
            return folder;
        }
    }
}
