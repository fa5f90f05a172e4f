/*
 * Holds per-machine test settings, an input data directory and a diff tool, in a JSON file under
 * Application.persistentDataPath. The static constructor runs on first use of the class: it writes
 * defaults when the file is missing and otherwise loads it, and both paths validate that the input
 * directory exists. Errors are only logged, so Instance can stay null after a failed load.
 */
using System;
using System.IO;
using MelveNex.Core.Helpers;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Testing
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WelveNixTestConfig
    {
        public static WelveNixTestConfig Instance;
        
        /// <summary>
        /// The default path is relative, so Directory.Exists resolves it against the process's
        /// current working directory.
        /// </summary>
        [JsonProperty]
        public string InputDataPath = $"OneDrive - Example Company{Sep}Shared Documents{Sep}Products and Services{Sep}WelveNix{Sep}Test Data Sets{Sep}";
        [JsonProperty]
        public string DiffToolPath = "rider";
        
        static WelveNixTestConfig()
        {
            if (!File.Exists(JsonFilePath))
            {
                Instance = new WelveNixTestConfig();
                // Save validates too, so a default path that does not exist throws; that is only
                // logged, like a bad file below.
                try
                {
                    Save(Instance);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                return;
            }

            try
            {
                Instance = Load();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Save(WelveNixTestConfig config)
        {
            Files.CreateDirectoryIfNotExisting(JsonFilePath);
            File.WriteAllText(JsonFilePath, JsonConvert.SerializeObject(config, Formatting.Indented));
            Validate(Instance);
        }
        
        private static WelveNixTestConfig Load()
        {
            var json = File.ReadAllText(JsonFilePath);
            // With opt-in serialization only JsonProperty fields are read, and a field missing
            // from the file keeps its initializer default.
            var config = JsonConvert.DeserializeObject<WelveNixTestConfig>(json);
            Validate(config);
            return config;
        }

        private static void Validate(WelveNixTestConfig config)
        {
            // For now don't use files, just directories.
            if (!Directory.Exists(config.InputDataPath))
                throw new DirectoryNotFoundException($"Test config {JsonFilePath} specifies input data directory {config.InputDataPath} that was not found.");
        }

        private static char Sep => Path.DirectorySeparatorChar;
        private static string JsonFilePath => $"{Application.persistentDataPath}{Sep}WelveNixTestConfig.json";
    }
}
