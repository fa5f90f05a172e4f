using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.Gate
{
    /// <summary>
    /// Blob access through Azure Storage SDK clients built from signed (SAS) URIs.
    /// </summary>
    internal static class SASOperations
    {
        /// <summary>
        /// Same cache rules as MelveNexHttpClient.GetByteArray, keyed by
        /// "container/{container}/{blob}" so both share entries.
        /// </summary>
        public static async Task<byte[]> GetByteArray(BlobClient blobClient, byte[] remoteHash, CacheMode cacheMode)
        {
            string uri = $"container/{blobClient.BlobContainerName}/{blobClient.Name}";
            bool offlineModeEnabled = PrimalOfflineModeState.Enabled;
            bool genuinelyCachedInMemory = cacheMode == CacheMode.Memory;

            if (offlineModeEnabled)
            {
                return Cache.ReadByteArray(
                    $"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}");
            }

            // Memory mode always downloads and never touches the disk cache.
            if (genuinelyCachedInMemory) // is this what we want?
            {
                return await GetByteArrayFromBlobClient(blobClient);
            }

            // I don't understand, why cache mode should be subscribed to the file size. 
            CacheStatus cacheStatus =
                Cache.Status($"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}", remoteHash);

            if (cacheStatus == CacheStatus.DataAndHashCachedAndCurrent)
            {
                return Cache.ReadByteArray(
                    $"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}");
            }

            byte[] data = await GetByteArrayFromBlobClient(blobClient);

            // Permanent mode always caches; other modes cache only payloads below
            // AutoCacheMaxSizeInBytes.
            if (cacheMode == CacheMode.Permanet ||
                (ulong)data.Length < RestInterface.AutoCacheMaxSizeInBytes)
            {
                Cache.Write(
                    $"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}",
                    data,
                    remoteHash);
            }

            return data;
        }

        private static async Task<byte[]> GetByteArrayFromBlobClient(BlobClient blobClient)
        {
            Azure.Response<BlobDownloadInfo> res = await blobClient.DownloadAsync();
            using MemoryStream ms = new MemoryStream();
            await res.Value.Content.CopyToAsync(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Expects uri as "container/{c}/{b}/{x}" or one extra segment. Fewer than four segments
        /// throw IndexOutOfRangeException, and segments beyond the fifth are dropped.
        /// </summary>
        public static async Task<byte[]> GetByteArrayFromSAS(string uri)
        {
            BlobClient blobClient;
            string[] words = uri.Split('/');
            //this only works if it follows strictly with the embedded standard
            string containerId = words[1];
            string blobId = words[2];
            bool thereIsAHiddenFolder = words.Length == 5;

            string apiEndPoint = thereIsAHiddenFolder
                ? $"data-flows-le/v3/get_blob_sas/{containerId}/{blobId}/{words[3]}/{words[4]}"
                : $"data-flows-le/v3/get_blob_sas/{containerId}/{blobId}/{words[3]}";

            //ask for the Uri as string
            string blobUri = await GlobalAppState.NetworkData.Client.GetStringAsync(apiEndPoint);
            //SAS URI and Blob client obj
            //get rid of leading and trailing  double quotes
            blobUri = blobUri.Substring(1, blobUri.Length - 2);

            //IMPORTANT: It seems that SAS URI have to be converted
            //not sure if we could avoid it, because annoying
            blobClient = new BlobClient(new Uri(blobUri));

            // Await the existence check without blocking the calling thread.
            if (await blobClient.ExistsAsync())
            {
                await using MemoryStream ms = new MemoryStream();
                // this downloads the data in blob parallelly in defined block size chunk 
                await blobClient.DownloadToAsync(ms);
                return ms.ToArray();
            }
            else
            {
                throw new Exception("File not found");
            }
        }

        internal static async Task UploadFileFromSAS(byte[] bytesArray,
            Uri sas, string blobPath)
        {
            MemoryStream ms = new MemoryStream(bytesArray);
   
            await UploadMemoryStreamFromSAS(ms, sas, blobPath);
        }

        internal static async Task UploadJsonFromSAS(string json,
            Uri sas, string blobPath)
        {
          
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json));
            
            await UploadMemoryStreamFromSAS(ms, sas, blobPath);
        }
        
        /// <summary>
        /// The SAS URI must grant container-level access. Upload overwrites any existing blob. Only
        /// a 201 status counts as success; any other status is just logged, not thrown.
        /// </summary>
        internal static async Task UploadMemoryStreamFromSAS(MemoryStream ms,
            Uri sas, string blobPath)
        {
           //create the container client based on sas string uri
            BlobContainerClient containerClient = new BlobContainerClient(sas);
            //get the blob client based on '/' separated values strings
            //blob path is a string in a format  $"{projectId}/{fileName}.{extension}"
            BlobClient blobClient = containerClient.GetBlobClient(blobPath);
           
            
            // Upload the file
            var blobUploadResponse = await blobClient.UploadAsync(ms, true);
            if (blobUploadResponse.GetRawResponse().Status != (int)HttpStatusCode.Created)
            {
                UnityEngine.Debug.LogError("Error uploading file");
                return;
            }

            UnityEngine.Debug.Log("File uploaded");
        }
    }
}
