/*
 * Fetches WelveNix meshes, grids and textures through MelveNexHttpClient, so the caller's cache
 * mode and the offline rules apply. Mesh and grid requests start a header download, which is a
 * JSON string parsed with Newtonsoft.Json, and a body download, which is a byte array, at the same
 * time. They wait for both and pair the parsed header with the body bytes into a raw data object.
 * Textures use the same byte-array path and are decoded into a Unity Texture2D, or null when the
 * bytes can't be fetched.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.Requests
{
    internal static class CommonRequests
    {
        #region workShopWork

        internal static async Task<WelveNixUnstructRawData> RequestWelveNixMesh(string headerEndPoint,
            string bodyEndPoint, CacheMode cacheMode)
        {
            // Both tasks are started before any await, so the header and body downloads run
            // concurrently.
            Task<WelveNixMeshHeader> meshSpecificTask =
                GetWelveNixMeshAttributesAndParseAsync(headerEndPoint, cacheMode);
            Task<byte[]> bodyTask = GetWelveNixBodyBytes(bodyEndPoint, cacheMode);

            //raw data wait for both
            try
            {
                // If either task faults, WhenAll rethrows the first exception, which is logged
                // with the body endpoint and passed on to the caller.
                await Task.WhenAll(meshSpecificTask, bodyTask);
            }
            catch (Exception e)
            {
                Debug.LogError("Error when fetching resource" + bodyEndPoint + ". Exception message:" + e.Message);
                throw;
            }

            // A header request that failed with HttpRequestException is rethrown by
            // GetWelveNixMeshAttributesAndParseAsync, so it surfaces in the catch above.
            WelveNixMesh meshData = new WelveNixMesh(meshSpecificTask.Result, bodyTask.Result);
            // The same parsed header is given to both the mesh and the raw data wrapper.
            WelveNixUnstructRawData leRaw =
                new WelveNixUnstructRawData(meshSpecificTask.Result, meshData);

            return leRaw;
        }

        /// <summary>
        /// Same concurrent fetch as RequestWelveNixMesh, but here the error is only logged and
        /// not rethrown.
        /// </summary>
        internal static async Task<WelveNixStructRawData> RequestWelveNixGrid(string headerEndPoint,
            string bodyEndPoint, CacheMode cacheMode)
        {
            Task<WelveNixGridHeader> meshSpecificTask =
                GetWelveNixGridAttributesAndParseAsync(headerEndPoint, cacheMode);
            Task<byte[]> bodyTask = GetWelveNixBodyBytes(bodyEndPoint, cacheMode);

            //raw data wait for both
            try
            {
                await Task.WhenAll(meshSpecificTask, bodyTask);
            }
            catch (Exception e)
            {
                Debug.LogError("Error when fetching resource" + bodyEndPoint + ". Exception message:" + e.Message);
            }

            // If either task faulted, the exception was only logged above, and reading Result here
            // throws an AggregateException that wraps the original error.
            WelveNixGrid gridData = new WelveNixGrid(meshSpecificTask.Result, bodyTask.Result);
            WelveNixStructRawData leRaw =
                new WelveNixStructRawData(meshSpecificTask.Result, gridData);

            return leRaw;
        }

        /// <summary>
        /// As in the mesh variant, an HTTP failure is rethrown rather than turned into null.
        /// </summary>
        private static async Task<WelveNixGridHeader> GetWelveNixGridAttributesAndParseAsync(
            string headerEndPoint, CacheMode cacheMode)
        {
            string rawGridJson;
            try
            {
                rawGridJson = await MelveNexHttpClient.GetString(headerEndPoint, cacheMode);
            }
            catch (HttpRequestException e)
            {
                Debug.Log("\nException Caught!");
                Debug.Log(
                    "The resource" + headerEndPoint + " does not exist. Exception message:" + e.Message);
                throw e;
            }

            WelveNixGridHeader header = Newtonsoft.Json.JsonConvert.DeserializeObject<WelveNixGridHeader>(rawGridJson);
            return header;
        }

        internal static async Task<Texture2D> GetWelveNixTexture(string textureEndPoint, CacheMode cacheMode)
        {
            // Starting from null lets both caught failure kinds fall through to the null return
            // below.
            byte[] textureBytes=null;
            try
            {
                textureBytes = await GetWelveNixBodyBytes(textureEndPoint, cacheMode);
            }
            catch (ResourceNotFoundException)
            {
            }
            catch (HttpRequestException e)
            {
                Debug.LogError(
                    "The resource" + textureEndPoint + ". Exception message:" + e.Message);
            }
            
            if (textureBytes == null)
            {
                return null;
            }

            // The 1x1 size is only a placeholder, because Unity's LoadImage resizes the texture to
            // the decoded image's dimensions.
            Texture2D texture = new Texture2D(1, 1)
            {
                name = textureEndPoint
            };
            // LoadImage runs synchronously, and the yields before and after it split the decode
            // into a continuation of its own.
            await Task.Yield();
            texture.LoadImage(textureBytes);
            await Task.Yield();

            return texture;
        }

        private static async Task<byte[]> GetWelveNixBodyBytes(string bodyEndPoint, CacheMode cacheMode)
        {
            // Texture and body bytes share this path, so the hash check, the size-based caching
            // and the SAS route for large files all apply to both.
            return await MelveNexHttpClient.GetByteArray(bodyEndPoint, cacheMode);
        }

        //RAW DATA
        private static async Task<WelveNixMeshHeader> GetWelveNixMeshAttributesAndParseAsync(
            string headerEndPoint, CacheMode cacheMode)
        {
            string rawMeshJson;
            try
            {
                rawMeshJson = await MelveNexHttpClient.GetString(headerEndPoint, cacheMode);
            }
            catch (HttpRequestException e)
            {
                Debug.Log(
                    "The resource" + headerEndPoint + " does not exist. Exception message:" + e.Message);
                // Rethrowing keeps the failure visible to Task.WhenAll in RequestWelveNixMesh.
                throw;
            }

            WelveNixMeshHeader header = Newtonsoft.Json.JsonConvert.DeserializeObject<WelveNixMeshHeader>(rawMeshJson);
            return header;
        }
        
        #endregion
    }
}
