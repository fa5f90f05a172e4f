/*
 * Uploads data to the WelveNix backend for a space. A scanned mesh is converted, pushed to blob
 * storage and announced through project metadata and a space update. DXF and OMF files are sent
 * for server-side import. Each entry point first calls CheckForValidPermissionToUpload, which
 * returns true when the SpaceContribution mod is missing, and stops in that case. Progress is
 * shown through a LoadingToken added to the user log and completed in a finally block. Import
 * names come from a UI name field through GetFileImportName.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.GeologicalData;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.TexturedMesh;
using UnityEngine;

namespace MelveNex.API.Content.Allocation.ImportData
{
    public static class RawDataProcess
    {
        /// <summary>
        /// Errors after the permission check are logged and swallowed. The token is completed and
        /// "Done." is logged whether or not the upload succeeded.
        /// </summary>
        public static async Task SaveScannedSurface(MelveNexStaticMeshData melveNexStaticMeshData)
        {
            if (CheckForValidPermissionToUpload())
            {
                return;
            }

            LoadingToken token = new("Saving surface in cloud...");
            UserLog.AddMessage(token);

            try
            {
                string spaceId = melveNexStaticMeshData.Space.SpaceId;
                SpaceMetaData projectMeta = melveNexStaticMeshData.Space.MetaData;

                // The mesh can become several unstruct files. Each is pushed under "scan_mesh/"
                // plus its name. Only master files are recorded in datasetAddresses, once each.
                List<WelveNixUnstructRawData> raws = TexturedMeshInterface.MelveNexToWelveNix(melveNexStaticMeshData);

                UploadLEParams uploadLEParams = new(spaceId);

                List<string> datasetAddresses = projectMeta.Addresses.DataAddresses;

                foreach (WelveNixUnstructRawData unstruct in raws)
                {
                    await WelveNixClientInterface.PushWelveNixUnstructFilesToBlob(unstruct, "scan_mesh/" + unstruct.Name, uploadLEParams);

                    if (unstruct.IsMaster)
                        if (!datasetAddresses.Contains("scan_mesh/" + unstruct.Name))
                            datasetAddresses.Add("scan_mesh/" + unstruct.Name);
                }


                // Push the new state to WelveNix
                await WelveNixClientInterface.PostProjectMetaData(projectMeta, WelveNixMods.SpaceContribution);

                // Sync with all experts
                Update updateMeta = Update.CreateUpdateForState(UpdatesContentType.Content, ActionType.Modify,
                    melveNexStaticMeshData.MelveNexContentId, "Content", null, null,
                    melveNexStaticMeshData.Name);
                Update.SetNewUpdateInPage(melveNexStaticMeshData.Space.SpaceUpdatesManager, updateMeta);
                UserLog.AddMessage("Data Uploaded. Calculating new extent.");
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                token.Complete();
                UserLog.AddMessage("Done.");
            }
        }

        /// <summary>
        /// Handles files one at a time: upload, a one second pause, then a trigger for the import
        /// function keyed as "spaceId/fileName". Exceptions are not caught, but the token is still
        /// completed before they propagate.
        /// </summary>
        public static async Task UploadDXFFiles(string[] paths)
        {
            if (CheckForValidPermissionToUpload()) return;
            if (paths.Length == 0) return;
            MelveNexSpace selectedSpace = GlobalSelector.LastSelectedSpace;

            LoadingToken loadingToken = UserMessageAndLoadingToken(paths, "DXF", UIToolkitElements.DXFDataNameField
                .TextFieldElement.text);

            try
            {
                for (int pathsIteration = 0; pathsIteration < paths.Length; pathsIteration++)
                {
                    // Progress grows by half a unit before the upload and half after the trigger,
                    // so a token sized to paths.Length ends at that count: three files step 0.5,
                    // 1, 1.5 up to 3.
                    loadingToken.completionUnits += 0.5f;
                    string filePath = paths[pathsIteration];
                    string fileImportName = GetFileImportName(filePath, pathsIteration, paths,
                        UIToolkitElements.DXFDataNameField.TextFieldElement.text);

                    ImportUserArgs importDXFParams = new()
                    {
                        FileName = fileImportName,
                        SpaceId = selectedSpace.SpaceId,
                        OwnerId = selectedSpace.MetaData.OriginalOwnerId
                    };

                    await WelveNixClientInterface.UploadFileToImport(filePath, importDXFParams);
                    await Task.Delay(1000);
                    await WelveNixClientInterface.TriggerImportingFunction(
                        $"{importDXFParams.SpaceId}/{importDXFParams.FileName}");

                    loadingToken.completionUnits += 0.5f;
                }
            }
            finally
            {
                await loadingToken.Complete();
            }
        }

        /// <summary>
        /// Same steps as UploadDXFFiles, but the names come from the OMF name field.
        /// </summary>
        public static async Task UploadOMFFiles(string[] paths)
        {
            if (CheckForValidPermissionToUpload()) return;
            if (paths.Length == 0) return;
            MelveNexSpace selectedSpace = GlobalSelector.LastSelectedSpace;

            LoadingToken loadingToken = UserMessageAndLoadingToken(paths, "OMF", UIToolkitElements.OMFDataNameField
                .TextFieldElement.text);

            try
            {
                for (int pathsIteration = 0; pathsIteration < paths.Length; pathsIteration++)
                {
                    loadingToken.completionUnits += 0.5f;
                    string filePath = paths[pathsIteration];
                    string fileImportName = GetFileImportName(filePath, pathsIteration, paths,
                        UIToolkitElements.OMFDataNameField
                            .TextFieldElement.text);

                    ImportUserArgs importOmfParams = new()
                    {
                        FileName = fileImportName,
                        SpaceId = selectedSpace.SpaceId,
                        OwnerId = selectedSpace.MetaData.OriginalOwnerId
                    };

                    await WelveNixClientInterface.UploadFileToImport(filePath, importOmfParams);
                    await Task.Delay(1000);
                    await WelveNixClientInterface.TriggerImportingFunction(
                        $"{importOmfParams.SpaceId}/{importOmfParams.FileName}");

                    loadingToken.completionUnits += 0.5f;
                }
            }
            finally
            {
                await loadingToken.Complete();
            }
        }

        /// <summary>
        /// Picks the import name for the file at index. An empty field keeps the file's own name
        /// from paths[index]; the path argument is not read. One name with several files gets a
        /// suffix: "Survey" with 3 files gives "Survey-0", "Survey-1" and "Survey-2". Several
        /// ";"-separated names are used one per file when there are at least as many names as
        /// files, so "a;b;c" with 2 files gives "a" and "b". With fewer names, every file gets the
        /// first: "a;b" with 3 files gives "a" three times.
        /// </summary>
        public static string GetFileImportName(string path, int index, string[] paths, string dataNameField)
        {
            string fileImportName;
            string[] dataNameFieldSplat = dataNameField.Split(';');

            if (string.IsNullOrEmpty(dataNameField))
            {
                fileImportName = System.IO.Path.GetFileName(paths[index]);
            }
            else
            {
                if (dataNameFieldSplat.Length == 1)
                {
                    fileImportName = dataNameField;
                    // A single file keeps the bare name with no suffix.
                    if (paths.Length > 1)
                    {
                        fileImportName += $"-{index}";
                    }
                }
                else if (dataNameFieldSplat.Length >= paths.Length)
                {
                    fileImportName = dataNameFieldSplat[index];
                }
                else
                {
                    fileImportName = dataNameFieldSplat[0];
                }
            }

            return fileImportName;
        }

        /// <summary>
        /// Builds the log message from the file count and returns a token sized to that count. With
        /// one file the message shows fileImportName, which callers pass as the raw name field
        /// text, not the computed import name. Zero files give a null message, though both upload
        /// methods return before reaching this.
        /// </summary>
        public static LoadingToken UserMessageAndLoadingToken(string[] paths, string format, string fileImportName)
        {
            string msgStr = paths.Length switch
            {
                > 1 => $"Uploading {paths.Length} {format} files",
                1 => $"Uploading {format} file: {fileImportName}",
                _ => null
            };

            LoadingToken loadingToken = new(msgStr, paths.Length);
            UserLog.AddMessage(loadingToken);

            return loadingToken;
        }

        /// <summary>
        /// Returns true when uploading must be skipped, that is when the SpaceContribution mod is
        /// not applied. It then logs an error and records an error-level space issue. Returns false
        /// when the mod is applied.
        /// </summary>
        public static bool CheckForValidPermissionToUpload()
        {
            if (!ModsAPI.ModsAreApplied(WelveNixMods.SpaceContribution))
            {
                Debug.LogError("Space Contribution Mod is not applied. Cannot save surface.");
                MelveNex.Core.GlobalAppState.SpaceIssues.Add(new AppIssue(
                    "Data was imported without permission. Skipping syncing.",
                    IssueSeverity.Error));

                return true;
            }

            return false;
        }
    }
}
