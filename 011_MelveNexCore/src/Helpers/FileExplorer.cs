/*
 * Opens a platform file picker and returns the chosen path or paths with forward slashes.
 * AppConfig.AppOperatingSystem decides both the type filter from FileTypeDefinition and the
 * picker: NativeFilePicker on Android and iOS, wrapped into a Task by PickFileAsync, and
 * FileBrowser.Instance on desktop systems. The single-file method accepts every system, while the
 * multiple-file method supports only macOS, Linux, iOS and Android and throws for the rest.
 */
using Crosstales.FB;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using System.Threading.Tasks;
using UnityEngine;

namespace MelveNex.Core.Helpers
{
    /// <summary>
    /// Class to explore for a file and return the path.
    /// </summary>
    public static class FileExplorer
    {
        /// <summary>
        /// Uses the FileMaster filter set.
        /// </summary>
        public static async Task<string> ExploreForFilePath()
        {
            return await ExploreForFilePath(FileExplorerType.FileMaster);
        }
        
        /// <summary>
        /// Android gets MIME types, iOS gets uniform type identifiers and macOS or Linux get
        /// extensions; Windows and any unlisted system get * whatever file type is asked for.
        /// </summary>
        private static string[] FileTypeDefinition(FileExplorerType fileExplorerType)
        {
        
            switch (AppConfig.AppOperatingSystem)
            {
                case AppOperatingSystem.Android:
                    switch (fileExplorerType)
                    {
                        case FileExplorerType.FileMaster: return new string[] { "text/plain", "image/*" };
                        case FileExplorerType.ImageMaster:  return new string[] { "image/*" };
                        case FileExplorerType.MeshMaster:
                        // Mesh and DXF requests share one filter on Android and on iOS.
                        case FileExplorerType.DxfWell: return new string[] { "application/*" };
                    }

                    break;
                case AppOperatingSystem.iOS:
                    switch (fileExplorerType)
                    {
                        case FileExplorerType.FileMaster:
                            Debug.Log("Explorer opened for all content");
                            return new string[] { "public.data", "PublicKey.item", "public.content" };
                        case FileExplorerType.ImageMaster:
                            Debug.Log("Explorer opened for image content");
                            return new string[] { "public.image" };
                        case FileExplorerType.MeshMaster:
                        case FileExplorerType.DxfWell:
                            Debug.Log("Explorer opened for 3D content");
                            return new string[] { "public.3d-content" };
                    }

                    break;
                case AppOperatingSystem.MacOs:
                case AppOperatingSystem.Linux:
                    switch (fileExplorerType)
                    {
                        case FileExplorerType.FileMaster: return new string[] { "*" };
                        case FileExplorerType.ImageMaster: return new string[] { "jpg", "jpeg", "png", "gif", "bmp", "tga" };
                        case FileExplorerType.MeshMaster: return new string[] { "obj" };
                        case FileExplorerType.DxfWell: return new string[] { "dxf" };
                    }
                    break;
                case AppOperatingSystem.Windows:
                default:
                    return new string[] { "*" };
            }

            // Reached only when a listed system has no case for the given file type, giving an
            // empty filter array.
            return new string[] { };
        }

        public static async Task<string> ExploreForFilePath(FileExplorerType filetype)
        {
            // fileTypes reaches only the mobile picker; the desktop branches below always open
            // with *.
            string[] fileTypes = FileTypeDefinition(filetype);
            string filePath;
            
            switch (AppConfig.AppOperatingSystem)
            {
                case AppOperatingSystem.iOS:
                case AppOperatingSystem.Android:
                    filePath = await PickFileAsync(fileTypes);
                    break;
                case AppOperatingSystem.MacOs:
                case AppOperatingSystem.Linux:
                    filePath = FileBrowser.Instance.OpenSingleFile("*");
                    break;
                case AppOperatingSystem.Windows:
                default:
                    filePath = FileBrowser.Instance.OpenSingleFile("*");
                    break;
            }

            
            // A null path comes back as an empty string, so callers of this method test for empty
            // rather than null.
            if (filePath == null)
            {
                return "";
            }

            // Backslashes become forward slashes, so C:\data\a.obj turns into C:/data/a.obj.
            filePath = filePath.Replace("\\", "/");

            return filePath;
        }

        public static async Task<string[]> ExploreForMultipleFilePath(FileExplorerType filetype)
        {
            string[] fileTypes = FileTypeDefinition(filetype);
            string[] filePath = new string[] { };
            

            switch (AppConfig.AppOperatingSystem)
            {
                case AppOperatingSystem.MacOs:
                case AppOperatingSystem.Linux:
                {
                    filePath = FileBrowser.Instance.OpenFiles("Select Files", "", "", fileTypes);
                    break;
                }
                case AppOperatingSystem.iOS:
                case AppOperatingSystem.Android:
                {
                    var filePath0 = await PickFileAsync(fileTypes);
                    // The mobile picker returns one path, so a choice becomes a one-element array
                    // and null stays null.
                    filePath = filePath0 == null ? null : new []{filePath0}; 
                    break;
                }
                default: throw new System.NotSupportedException();
            }

            // Unlike the single-file method, a null result is returned as null rather than as an
            // empty value.
            if (filePath == null)
            {
                return null;
            }

            for (var i = 0; i < filePath.Length; i++)
            {
                var fileToConvert = filePath[i]; 
                filePath[i] = fileToConvert.Replace("\\", "/");
            }
            
            return filePath;
        }

        private static async Task<string> PickFileAsync(string[] fileTypes)
        {
            // The callback completes this source with the picked path, so the returned task
            // finishes only when the picker calls back.
            var tsc = new TaskCompletionSource<string>();

            NativeFilePicker.PickFile(
                (selectedPath) =>
                {
                    tsc.SetResult(selectedPath);
                },
                fileTypes
            );
            
            return await tsc.Task;
        }

    }
}
