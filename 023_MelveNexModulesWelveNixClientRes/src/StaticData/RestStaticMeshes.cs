/*
 * Loads textured surface meshes for a project and posts raw mesh files for server-side processing.
 * Each mesh is a pair of .json and .le blobs, and its texture is a .png with the same path; all
 * are fetched through CommonRequests with the project's cache mode from DeviceData. A master mesh
 * lists slave resources in its header metadata, and each slave's mesh and texture are fetched and
 * composed with the master into one WelveNixTexturedSurface. Uploads open one FileStream per file,
 * send them all in one multipart POST, and close every opened stream after the request, whether it
 * succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient.Rest.Requests;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.StaticData
{
    /// <summary>
    /// Responsible for querying the server RESTful API (V2) with requests from type:
    /// </summary>
    static class RestStaticMeshes
    {
        /// <summary>
        /// The blob path is used as given under the project container, e.g. projectId "p1" and
        /// "meshes/a" give container/p1/meshes/a.json and container/p1/meshes/a.le.
        /// </summary>
        internal static async Task<WelveNixUnstructRawData> RequestWelveNixUnstructuredMesh(string projectId, string blobPathWithoutExtension)
        {
            var x = await CommonRequests.RequestWelveNixMesh(
                $"container/{projectId}/{blobPathWithoutExtension}.json",
                $"container/{projectId}/{blobPathWithoutExtension}.le", DeviceData.GetProjectCacheControlMode(projectId));
            return x;
        }

        internal static async Task<WelveNixTexturedSurface> RequestWelveNixMeshesAsTexturedSurface(string projectId, string bucket, string dataItem)
        {
            WelveNixTexturedSurface returnedWelveNixTexturedSurface;

            string blobPathWithoutExtension = $"container/{projectId}/{bucket}/{dataItem}";
            CacheMode cacheMode = DeviceData.GetProjectCacheControlMode(projectId);

            // The mesh request and the texture request both start before anything is awaited, so
            // the two downloads run concurrently.
            Task<WelveNixUnstructRawData> tasktoGetLeUntructRawData = CommonRequests.RequestWelveNixMesh(blobPathWithoutExtension + ".json", blobPathWithoutExtension + ".le", cacheMode);

            Task<Texture2D> taskToGetTextureMaster = CommonRequests.GetWelveNixTexture(blobPathWithoutExtension + ".png", cacheMode);

            // If either task faults, WhenAll throws and no surface is built; once it completes,
            // the Result reads below return at once.
            await Task.WhenAll(new Task[] { tasktoGetLeUntructRawData, taskToGetTextureMaster });
            WelveNixUnstructRawData welveNixUnstructRawDataMaster = tasktoGetLeUntructRawData.Result;
            Texture2D textureMaster = taskToGetTextureMaster.Result;

            List<JToken> slaveResources = null;
            bool isMaster = welveNixUnstructRawDataMaster.IsMaster;
            if (isMaster)
            {
                // For a master, the header metadata must be a Dictionary<string, object> whose
                // "slaveResources" entry is a JArray; otherwise the cast or the key lookup throws.
                slaveResources = ((JArray)((Dictionary<string, object>)welveNixUnstructRawDataMaster.Header.MetaData)["slaveResources"]).ToList();
                if (slaveResources.Count == 0)
                {
                    // A master with an empty slave list is logged and treated as a single surface,
                    // so the compose step never runs with only the master.
                    Debug.LogError("Trying to get slave meshes that are not there. The metafile should not be marked as master");
                    isMaster = false;
                }
            }

            if (isMaster)
            {
                returnedWelveNixTexturedSurface = await GetAllSlaveFilesAndCompose(slaveResources, projectId, bucket, dataItem, cacheMode, welveNixUnstructRawDataMaster, textureMaster);
            }
            else
            {
                // Task.Run builds the surface on a thread-pool thread rather than on the awaiting
                // caller's context.
                returnedWelveNixTexturedSurface = await Task.Run(() => new WelveNixTexturedSurface(welveNixUnstructRawDataMaster, dataItem, textureMaster));
            }
            return returnedWelveNixTexturedSurface;

        }

        /// <summary>
        /// Each slave entry's string form names a blob in the same bucket as the master, and its
        /// mesh and texture are requested like the master's.
        /// </summary>
        internal static async Task<WelveNixTexturedSurface> GetAllSlaveFilesAndCompose(List<JToken> slaveResources, string projectId, string bucket, string dataItem, CacheMode cacheMode, WelveNixUnstructRawData welveNixUnstructRawDataMaster, Texture2D textureMaster)
        {
            List<Task<WelveNixUnstructRawData>> tasksToGetSlaveLeUntructRawData = new List<Task<WelveNixUnstructRawData>>();
            List<Task<Texture2D>> listWelveNixSlaveTextures = new List<Task<Texture2D>>();

            foreach (JToken itemText in slaveResources)
            {
                try
                {
                    string blobPathWithoutExtension = $"container/{projectId}/{bucket}/{itemText}";

                    Task<WelveNixUnstructRawData> taskSlave = CommonRequests.RequestWelveNixMesh(blobPathWithoutExtension + ".json", blobPathWithoutExtension + ".le", cacheMode);
                    tasksToGetSlaveLeUntructRawData.Add(taskSlave);

                    Task<Texture2D> taskToGetSlaveTexture = CommonRequests.GetWelveNixTexture(blobPathWithoutExtension + ".png", cacheMode);
                    listWelveNixSlaveTextures.Add(taskToGetSlaveTexture);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Error while getting slave data {e}");
                }
            }


            // All mesh tasks are awaited first, then all texture tasks; a failure in any of them
            // throws here and stops the composition.
            await Task.WhenAll(tasksToGetSlaveLeUntructRawData);
            await Task.WhenAll(listWelveNixSlaveTextures);

            // compose master with slaves
            List<WelveNixUnstructRawData> welveNixUnstructRawDataList = new List<WelveNixUnstructRawData>();
            Dictionary<string, Texture2D> texturesListWithName = new Dictionary<string, Texture2D>();

            // The master always goes first, so FirstOrDefault below returns it, and its texture is
            // keyed "texture0".
            welveNixUnstructRawDataList.Add(welveNixUnstructRawDataMaster);
            texturesListWithName.Add("texture0", textureMaster);

            // Both task lists were filled in the same loop pass, so index i pairs slave i's mesh
            // with its texture, keyed texture{i+1}; with two slaves the keys are texture0,
            // texture1 and texture2.
            for (int i = 0; i < tasksToGetSlaveLeUntructRawData.Count; i++)
            {
                welveNixUnstructRawDataList.Add(tasksToGetSlaveLeUntructRawData[i].Result);
                texturesListWithName.Add($"texture{i + 1}", listWelveNixSlaveTextures[i].Result);
            }

            // The composed surface gets a new, default WelveNixTextureHeader as its global
            // metadata.
            var globalMetaData = new WelveNixTextureHeader();
            return new WelveNixTexturedSurface(welveNixUnstructRawDataList.FirstOrDefault(), welveNixUnstructRawDataList, globalMetaData, texturesListWithName, dataItem);
        }

        internal static Task PostRawDataForWelveNixMeshes(HttpClient httpClient, List<FileToUpload> filesToUpload, string projectId, string dataItem, string apiAddress)
        {
            // apiAddress is joined directly to the path, so it must already end with a separator,
            // e.g. ".../" + "process_surface?project_id=p1&data_id=d1".
            var requestURL = apiAddress + $"process_surface?project_id={projectId}&data_id={dataItem}";
            return HttpPostMultiPartFileStream(httpClient, requestURL, filesToUpload);
        }

        /// <summary>
        /// Failures, including non-success status, are logged and then rethrown, so callers
        /// see a faulted task.
        /// </summary>
        private static async Task HttpPostMultiPartFileStream(HttpClient client, string requestURL, List<FileToUpload> filesToUpload)
        {
            using (var form = new MultipartFormDataContent())
            {
                // Opened streams are tracked so the finally block can close each one, including
                // when a later file fails to open or the POST fails.
                List<FileStream> filesStreams = new List<FileStream>();
                try
                {
                    foreach (var fileToUpload in filesToUpload)
                    {
                        var fileStream = FileToHttpStreamContent(fileToUpload, out var streamContent);
                        filesStreams.Add(fileStream);
                        // Every file is added under the form field name "static_mesh_item", with
                        // its own file name.
                        form.Add(streamContent, "static_mesh_item", fileToUpload.FileName);
                    }

                    HttpResponseMessage response = await client.PostAsync(requestURL, form);
                    // The response body is logged before the status check, so error bodies from
                    // the server also show up in the log.
                    Debug.Log(await response.Content.ReadAsStringAsync());
                    response.EnsureSuccessStatusCode();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    throw;
                }
                finally
                {
                    foreach (var fileStream in filesStreams)
                    {
                        fileStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The FileStream is returned alongside the content so that the caller owns it and disposes
        /// it. FileMode.Open requires the file to exist, and the content-disposition uses the
        /// file's Key as the part name.
        /// </summary>
        private static FileStream FileToHttpStreamContent(FileToUpload fileToUpload, out StreamContent streamContent)
        {
            var fileStream = new FileStream(fileToUpload.Path, FileMode.Open);
            streamContent = new StreamContent(fileStream);
            streamContent.Headers.Add("Content-Type", "application/octet-stream");
            streamContent.Headers.Add("Content-Disposition", string.Format("form-data; name=\"" + fileToUpload.Key + "\"; filename=\"" + fileToUpload.FileName + "\""));
            return fileStream;
        }

    }
}
