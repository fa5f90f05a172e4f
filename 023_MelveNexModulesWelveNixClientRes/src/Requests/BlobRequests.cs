using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.Requests
{
    /// <summary>
    /// Helpers that write blobs through the gateway's "container/{projectId}/..." routes, keeping
    /// the local cache in step.
    /// </summary>
    public static class BlobRequests
    {
        /// <summary>
        /// Retries once after 100 ms on HttpRequestException; the second call passes tryAgain false
        /// so a second failure is rethrown. Any other non-success status except 404 is only logged.
        /// </summary>
        private static async Task PutBinaryAsyncAndCatch(HttpClient httpClient, string endpoint,
            HttpContent content, bool tryAgain = true)
        {
            try
            {
                HttpResponseMessage result = await httpClient.PutAsync(endpoint, content);
                if (result.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    // A 404 is raised as ResourceNotFoundException, which the catch below does not
                    // handle, so it is never retried.
                    throw new ResourceNotFoundException(string.Format("Resource not found. Entire response: {0}",
                        result));
                }
                Debug.Log(result);
            }
            catch (HttpRequestException e)
            {
                if (tryAgain)
                {
                    Debug.LogException(e);
                    Debug.Log("request has failed, trying once again!");
                    await Task.Delay(100);
                    // The same HttpContent is sent again on the retry, so its content must still
                    // be readable a second time.
                    await PutBinaryAsyncAndCatch(httpClient, endpoint, content, false);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes ownership of the stream: it is disposed in the finally block whether or not the
        /// upload succeeds.
        /// </summary>
        internal static async Task PutBinaryInBlob(Stream stream, string projectId, string pathToBlob)
        {
            string endpoint = $"container/{projectId}/{pathToBlob}";

            StreamContent streamContent = new StreamContent(stream);

            //write data to cache
            string cachePath =
                $"{GlobalAppState.DeviceData.GetProjectCacheControlMode(projectId).ToString()}/GetByteArray/{endpoint}";
            // The cache is written before the upload, so a failed upload still leaves local data
            // that offline reads will return. The cache path uses the GetByteArray prefix that
            // MelveNexHttpClient.GetByteArray reads from. Only a MemoryStream reaches the cache;
            // any other stream type is passed as null.
            Cache.Write(cachePath, stream as MemoryStream, Array.Empty<byte>());

            //put data to remote
            try
            {
                await PutBinaryAsyncAndCatch(GlobalAppState.NetworkData.Client, endpoint, streamContent);
            }
            catch (Exception e)
            {
                Debug.LogError(
                    $"Putting binary in blob (projectId {projectId} and pathToBlob {pathToBlob}) failed because of exception:\n{e}");
                throw;
            }
            finally
            {
                await stream.DisposeAsync();
            }
        }

        internal static async Task PutJsonInBlob(string json, string projectId, string pathToBlob)
        {
            //write data to cache
            string cachePath =
                $"{GlobalAppState.DeviceData.GetProjectCacheControlMode(projectId).ToString()}/GetString/container/{projectId}/{pathToBlob}";
            // The cache key uses the GetString prefix and matches what
            // MelveNexHttpClient.GetString reads for the same endpoint when appendUserToCachePath
            // is false.
            Cache.Write(cachePath, json, Array.Empty<byte>());
            //put data to remote
            string endpoint = $"container/{projectId}/{pathToBlob}";
            StringContent content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            await PutBinaryAsyncAndCatch(GlobalAppState.NetworkData.Client, endpoint, content);
        }

        /// <summary>
        /// Creates the blob container for a project. A 409 Conflict means it already exists and is
        /// treated as success.
        /// </summary>
        internal static async Task CreateNewContainerInBlob(string projectId)
        {
            string endpoint = $"container/{projectId}?restype=container";
            HttpClient httpClient = GlobalAppState.NetworkData.Client;
            try
            {
                HttpResponseMessage result = await httpClient.PutAsync(endpoint, null);
                if (result.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    Debug.Log(string.Format("Blob container already exist: {0}", result));
                    return;
                }
                Debug.Log(result);
            }
            catch (HttpRequestException e)
            {
                Debug.Log(e);
                throw e;
            }
        }

        /// <summary>
        /// Reads through MelveNexHttpClient.GetStream, so cache and offline rules apply. HTTP
        /// failures are rethrown with the endpoint appended to the message; a missing resource is
        /// logged as a warning and rethrown unchanged.
        /// </summary>
        public static async Task<MemoryStream> GetStreamFromBlob(string projectId, string pathToBlob)
        {
            string endPoint = $"container/{projectId}/{pathToBlob}";

            MemoryStream memoryStream;
            try
            {
                memoryStream = await MelveNexHttpClient.GetStream(endPoint,
                    GlobalAppState.DeviceData.GetProjectCacheControlMode(projectId));
            }
            catch (HttpRequestException e)
            {
                HttpRequestException throwExc =
                    new HttpRequestException(e.Message + "Resource: " + endPoint);

                Debug.LogException(throwExc);
                throw throwExc;
            }
            catch (ResourceNotFoundException exc)
            {
                Debug.LogWarning(exc);
                throw;
            }

            return memoryStream;
        }
    }
}
