/*
 * Reads whole local files into byte arrays and returns null when the file is missing, after
 * reporting it to the Unity console and the user log. It also gives file extensions in lower case.
 */
using System.IO;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines.Helpers
{
    public static class FilesHelper
    {
        public static byte[] LoadBytesFromLocalFile(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                Debug.LogWarning($"No image exists at {imagePath}");
                GlobalAppState.UserLog.AddMessage($"No image exists at {imagePath}");
                return null;
            }

            var bytes = File.ReadAllBytes(imagePath);
            return bytes;
        }

        public static string GetFileExtension(string path)
        {
            return Path.GetExtension(path)?.ToLower();
        }
    }
}
