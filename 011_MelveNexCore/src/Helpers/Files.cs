/*
 * Small file-system helpers that create a file's parent folder and replace characters in a path.
 * They also delete or copy a file and then await, through Async.WaitUntilTrue with a frame count,
 * until File.Exists reports the change.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.MelveNexRoutines.Helpers;

namespace MelveNex.Core.Helpers
{
    public static class Files
    {
        public static void CreateDirectoryIfNotExisting(string filePath)
        {
            // The argument is treated as a file path, so only its parent folder is created; Create
            // does nothing when that folder already exists.
            var fileInfo = new System.IO.FileInfo(filePath);
            fileInfo.Directory?.Create();
        }

        public static string ReplaceInvalidCharacters(string filePath, char newChar)
        {
            var invalidCharacters = new[] { '<', '>', ':', '"', '|', '?', '*' };

            var initialValue = filePath;

            string ReplaceInvalidCharacter(string newFilePath, char invalidChar) =>
                newFilePath.Replace(invalidChar, newChar);

            // Each listed character is replaced in turn; with '_', a:b?.txt becomes a_b_.txt,
            // while slashes and backslashes are left as they are.
            return invalidCharacters.Aggregate(initialValue, ReplaceInvalidCharacter);
        }
        
        public static async Task DeleteAsync(string filePath, int framesToWait = 60)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException();
                
            File.Delete(filePath);
            await WaitUntilFileDoesNotExist(filePath, framesToWait);
        }

        public static async Task CopyAsync(string fromPath, string toPath, bool overwrite = false, int framesToWait = 60)
        {
            // A missing source throws before anything is copied.
            if (!File.Exists(fromPath)) throw new FileNotFoundException();

            File.Copy(fromPath, toPath, overwrite);
            await WaitUntilFileExists(toPath, framesToWait);
        }

        /// <summary>
        /// Runs the same steps as CopyAsync.
        /// </summary>
        public static async Task CopyAsyncReadableTexture(string fromPath, string toPath, bool overwrite = false, int framesToWait = 60)
        {
            if (!File.Exists(fromPath)) throw new FileNotFoundException();

            File.Copy(fromPath, toPath, overwrite);
            await WaitUntilFileExists(toPath, framesToWait);
        }

        public static async Task WaitUntilFileExists(string filePath, int framesToWait = 60) =>
            await Async.WaitUntilTrue(() => File.Exists(filePath), framesToWait);

        public static async Task WaitUntilFileDoesNotExist(string filePath, int framesToWait = 60) =>
            await Async.WaitUntilTrue(() => !File.Exists(filePath), framesToWait);
    }
}
