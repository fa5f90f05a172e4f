/*
 * Reads and writes every setting as one indented JSON file under Unity's persistent data path, and
 * builds JSON strings and deep copies. Saves are chained through a shared task so that their
 * writes happen in call order. Load falls back to fresh defaults, and writes them to disk, when
 * the file is missing, unreadable or empty.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public static class SettingsSerializer
    {
        /// <summary>
        /// This is fixed when the class is first used, from Application.persistentDataPath.
        /// </summary>
        public static readonly string JsonFilePath = Application.persistentDataPath + "/Settings.json";

        /// <summary>
        /// The last save started: the next one waits for it, so overlapping saves are written one
        /// after the other.
        /// </summary>
        private static Task _saving = Task.CompletedTask;

        public static string ToJsonString(AllSettings settings, Formatting formatting = Formatting.Indented) =>
            JsonConvert.SerializeObject(settings, formatting);

        public static string ToJsonString(SettingBase setting, Formatting formatting = Formatting.Indented) =>
            JsonConvert.SerializeObject(setting, formatting);

        /// <summary>
        /// A JSON round trip gives a deep copy that keeps only members marked for serialization.
        /// </summary>
        public static AllSettings Copy(AllSettings settings) =>
            JsonConvert.DeserializeObject<AllSettings>(JsonConvert.SerializeObject(settings));

        /// <summary>
        /// Each call replaces the shared task with one that first awaits the previous save.
        /// </summary>
        public static Task Save(AllSettings settings) => _saving = SaveAfter(_saving, settings);

        private static async Task SaveAfter(Task previous, AllSettings settings)
        {
            // If the previous save threw, awaiting it rethrows, and this save fails without
            // writing.
            await previous;

            // The settings are serialized here, when this save's turn comes, so later changes made
            // before then are included.
            string json = JsonConvert.SerializeObject(settings, Formatting.Indented);
            var file = new FileInfo(JsonFilePath);

            // A null directory means the path has no parent, such as a bare root, so nothing is
            // written.
            if (file.Directory == null)
            {
                Debug.LogError("Settings JSON file path is invalid.");
                return;
            }

            // Create does nothing if the folder already exists.
            file.Directory.Create();
            await File.WriteAllTextAsync(file.FullName, json);
        }

        public static async Task<AllSettings> Load()
        {
            AllSettings settings;

            try
            {
                // Any read or parse error is handled below, and each handler replaces the settings
                // with defaults.
                string input = await File.ReadAllTextAsync(JsonFilePath);
                settings = JsonConvert.DeserializeObject<AllSettings>(input);
            }
            catch (DirectoryNotFoundException)
            {
                // A missing folder or file is the expected first-run case, so no exception is
                // logged.
                settings = await InitializeCache();
            }
            catch (FileNotFoundException)
            {
                settings = await InitializeCache();
            }
            catch (Exception e)
            {
                // Other errors, such as malformed JSON, are logged, and the defaults then
                // overwrite the file.
                Debug.LogException(e);
                settings = await InitializeCache();
            }

            // An empty or blank file parses to null, and gets defaults like a missing one.
            return settings ?? await InitializeCache();
        }

        /// <summary>
        /// Builds defaults and awaits their save, which queues behind any pending save.
        /// </summary>
        private static async Task<AllSettings> InitializeCache()
        {
            Debug.LogWarning($"Initializing new settings cache at {JsonFilePath}.");
            AllSettings settings = new();
            await Save(settings);
            return settings;
        }
    }
}
