using System.IO;
using UnityEngine;

namespace ElvaRix.Modules.REST_API
{
    /// <summary>
    /// Keeps JSON sent to compute services on disk for inspection.
    /// </summary>
    public static class JsonParser
    {
        /// <summary>
        /// Writes the JSON to "{persistentDataPath}/JsonData/{name}.json", replacing an older file.
        /// </summary>
        public static void SaveData(string json, string name)
        {
            string folder = Path.Combine(Application.persistentDataPath, "JsonData");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".json"), json);
        }
    }
}
