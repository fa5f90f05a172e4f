/*
 * Regenerates the accepted-image hash file of each test folder flagged by a marker file under the
 * configured input data path. For each flagged folder it hashes every PNG there, writes the pHash
 * values as JSON keyed by image name, then deletes the marker and its .meta file. A hash file
 * whose content already matches is left untouched.
 */
using Newtonsoft.Json;
using MelveNex.Testing.Helpers;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

namespace MelveNex.Testing.Reporting
{
    public static class ImageHasherUpdater
    {
        private const string DirtyHashesFileName = "isDirty";

        public static void FindDirtyImageHashFoldersAndClean()
        {
            List<FileInfo> filesOnDirtyDirectories = FindFilesMarkingDirectoriesWithDirtyImageHashes().ToList();
            Debug.Log($"Found {filesOnDirtyDirectories.Count()} directories with dirty image hash files.");

            foreach (System.IO.FileInfo fileInfo in filesOnDirtyDirectories)
            {
                string path = fileInfo.DirectoryName;
                // The folder name serves as the test name: folder Login gives
                // TestImageHashes-Login.json.
                string testName = fileInfo.Directory?.Name;
                
                UpdateAcceptedImagesHashesFile(path, testName);
                
                File.Delete(fileInfo.FullName);
                // File.Delete does not throw when the file is absent.
                File.Delete(fileInfo.FullName.Replace(DirtyHashesFileName, "isDirty.meta"));
            }
        }

        private static IEnumerable<FileInfo> FindFilesMarkingDirectoriesWithDirtyImageHashes()
        {
            DirectoryInfo dir = new DirectoryInfo(WelveNixTestConfig.Instance.InputDataPath);
            // Matches any file name ending in the marker name, in all subfolders.
            FileInfo[] x = dir.GetFiles("*" + DirtyHashesFileName, SearchOption.AllDirectories);
            return x;
        }

        private static void UpdateAcceptedImagesHashesFile(string acceptedImagesDirectory, string testName)
        {
            string acceptedHashesFile = acceptedImagesDirectory + "/" + "TestImageHashes-" + testName + ".json";

            Dictionary<string, string> acceptedImagesHashes = new Dictionary<string, string>();

            DirectoryInfo acceptedImagesDirectoryInfo = new DirectoryInfo(acceptedImagesDirectory);
            FileInfo[] pngImages = acceptedImagesDirectoryInfo.GetFiles("*.png");

            foreach (System.IO.FileInfo image in pngImages)
            {
                // Loads any pixel format and converts it to Rgba32 before hashing; only pHash is
                // filled.
                ImageHash acceptedImageHash = Screenshots.Hash(SixLabors.ImageSharp.Image.Load(image.FullName).CloneAs<Rgba32>());
                string imageName = image.Name.Replace(".png", "");

                string keyName = "ImageCheck-" + imageName;
                
                acceptedImagesHashes.Add(keyName, acceptedImageHash.pHash.ToString());
            }

            string text = JsonConvert.SerializeObject(acceptedImagesHashes, Formatting.Indented);
            // Line endings become LF and are then doubled, so each line is followed by a blank
            // one; the comparison below expects this exact text.
            text = text.Replace("\r\n", "\n");
            text = text.Replace("\n", "\n\n");

            if (File.Exists(acceptedHashesFile))
            {
                string fileContents = File.ReadAllText(acceptedHashesFile);
                // Unchanged content skips both the write and the warning.
                if (text.Equals(fileContents))
                {
                    return;
                }
            }

            File.WriteAllText(acceptedHashesFile, text);
            Debug.LogWarning($"Updated accepted hashes for {pngImages.Length} images in {acceptedHashesFile}. Make sure to commit the change when ready.");
        }
    }
}
