/*
 * Persists DeviceData to a JSON file under Application.persistentDataPath and reloads it from
 * there. If no file exists, the static constructor creates one from the current DeviceData.Data,
 * so Load can read it afterwards. Save copies the live project dictionary and offline list into
 * DeviceData.Data before serializing, and Load copies them back out.
 */
using System.Collections.Generic;
using System.IO;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.GlobalAppState;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines
{
    public static class LocalCache
    {
        private static bool _saving;
        private const string FileDirectory = "MelveNex/";
        private const string JsonFileName = "LocalCache.json";
        private static readonly string JsonFilePath;

        static LocalCache()
        {
            // For example, with a persistentDataPath of /data, the file is
            // /data/MelveNex/LocalCache.json.
            var filePath = Application.persistentDataPath + "/" + FileDirectory;
            JsonFilePath = filePath + JsonFileName;

            if (File.Exists(JsonFilePath))
            {
                Load();
                return;
            }

            var json = JsonUtility.ToJson(DeviceData.Data);
            Directory.CreateDirectory(filePath);
            File.WriteAllText(JsonFilePath, json);
        }

        public static void SetProjectCacheControlMode(string projectId, CacheMode mode)
        {
            DeviceData.ProjectCacheControlModes[projectId] = mode;
            Save();
        }

        public static void Save()
        {
            // For the one account name checked here, the refresh token is cleared and the name is
            // reset to the placeholder before writing, so those credentials are not written to the
            // file.
            if (DeviceData.Data.userName == "guestviewer@sample-vendor.example")
            {
                DeviceData.Data.refreshToken = "";
                DeviceData.Data.userName = "name@domain.com";
            }

            DeviceData.Data.ProjectCacheControlModes = DeviceData.ProjectCacheControlModes;
            DeviceData.Data.projectsAvailableOffline = DeviceData.ProjectsAvailableOffline;

            // A save that finds _saving set is dropped with a log message rather than queued,
            // although the collections above have already been copied into Data.
            if (_saving)
            {
                Debug.LogError("Cache is already being saved");
                UserLog.AddMessage("Could not write to file because it was already being written.");
                return;
            }

            _saving = true;
            var json = JsonConvert.SerializeObject(DeviceData.Data, Formatting.Indented);
            File.WriteAllText(JsonFilePath, json);
            _saving = false;
        }

        public static void Load()
        {
            DeviceData.Data = JsonConvert.DeserializeObject<LocalCacheData>(File.ReadAllText(JsonFilePath));
            // The live dictionary and list are cleared and refilled rather than replaced, so
            // existing references to them see the loaded contents.
            DeviceData.ProjectCacheControlModes.Clear();
            foreach (var keyValuePair in DeviceData.Data.ProjectCacheControlModes)
            {
                DeviceData.ProjectCacheControlModes.Add(keyValuePair.Key, keyValuePair.Value);
            }

            DeviceData.ProjectsAvailableOffline.Clear();

            DeviceData.ProjectsAvailableOffline.AddRange(DeviceData.Data.projectsAvailableOffline);
        }

        public static void LoadRefreshTokenAndCredentialsFromCache()
        {
            Load();

            NetworkData.UserName = DeviceData.Data.userName;
            UIToolkitElements.LoginUser.value = NetworkData.UserName;
            NetworkData.RefreshToken = DeviceData.Data.refreshToken;

            // With no stored user name, the login field shows the placeholder instead of an empty
            // value.
            if (string.IsNullOrEmpty(DeviceData.Data.userName))
            {
                UIToolkitElements.LoginUser.value = "name@domain.com";
            }
            

        }
    }
}
