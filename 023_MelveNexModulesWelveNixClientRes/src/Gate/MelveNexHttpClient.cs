/*
 * Reads remote resources as byte arrays, streams or strings through the shared HttpClient in
 * GlobalAppState.NetworkData, with a local cache keyed by "{cache mode}/{method name}/{uri}". When
 * offline mode is on, every read comes from that cache, and Memory mode bypasses the cache
 * entirely. Otherwise, byte and stream reads send a HEAD request for the remote MD5 and size and
 * return the cached copy when Cache.Status reports it current. If it is not current, they download
 * the data and store it if the mode is Permanet or the payload is below
 * RestInterface.AutoCacheMaxSizeInBytes. Byte downloads whose reported size exceeds
 * NetworkSettings.BigFileThresholdMb go through SASOperations instead of a direct GET.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.Gate
{
    public static class MelveNexHttpClient
    {
        public static async Task<byte[]> GetByteArray(string uri, CacheMode cacheMode)
        {
            bool offlineModeEnabled = PrimalOfflineModeState.Enabled;
            bool genuinelyCachedInMemory = cacheMode == CacheMode.Memory;

            if (offlineModeEnabled)
            {
                return Cache.ReadByteArray(
                    $"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}");
            }

            if (genuinelyCachedInMemory)
            {
                // Memory mode neither reads nor writes the cache, and no size is passed, so the
                // SAS route is never taken from here.
                return await GetByteArrayFromNetworkDatePool(uri);
            }

            (byte[] remoteHash, long? size) = await GetFileMeta(uri);

            CacheStatus cacheStatus =
                Cache.Status($"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}", remoteHash);

            // Any other status, such as a cached copy whose hash differs from remoteHash, leads to
            // a fresh download.
            if (cacheStatus == CacheStatus.DataAndHashCachedAndCurrent)
            {
                return Cache.ReadByteArray(
                    $"{cacheMode.ToString()}/{nameof(GetByteArray)}/{uri}");
            }

            byte[] data = await GetByteArrayFromNetworkDatePool(uri, size);

            // For example, a 2,000,000-byte download in a mode other than Permanet is stored only
            // if AutoCacheMaxSizeInBytes is larger than 2,000,000.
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

        public static async Task<MemoryStream> GetStream(string uri, CacheMode cacheMode)
        {
            if (PrimalOfflineModeState.Enabled)
            {
                return Cache.ReadStream($"{cacheMode.ToString()}/{nameof(GetStream)}/{uri}");
            }

            if (cacheMode == CacheMode.Memory)
            {
                return await GetStreamFromClient(uri);
            }

            // Only the hash is used here; the size is ignored, so stream reads never take the SAS
            // route.
            byte[] remoteHash = (await GetFileMeta(uri)).Item1;
            CacheStatus cacheStatus = Cache.Status($"{cacheMode.ToString()}/{nameof(GetStream)}/{uri}", remoteHash);

            if (cacheStatus == CacheStatus.DataAndHashCachedAndCurrent)
            {
                return Cache.ReadStream($"{cacheMode.ToString()}/{nameof(GetStream)}/{uri}");
            }

            MemoryStream stream = await GetStreamFromClient(uri);

            if (cacheMode == CacheMode.Permanet || (ulong)stream.Length < RestInterface.AutoCacheMaxSizeInBytes)
            {
                Cache.Write($"{cacheMode.ToString()}/{nameof(GetStream)}/{uri}", stream, remoteHash);
            }

            return stream;
        }

        public static async Task<string> GetString(string uri, CacheMode cacheMode, bool appendUserToCachePath = false)
        {
            string cachePath = $"{cacheMode.ToString()}/{nameof(GetString)}/{uri}";

            if (appendUserToCachePath)
            {
                // The user name changes only the cache key, not the request, so each user gets a
                // separate cached copy of the same URI.
                cachePath += $@"/{GlobalAppState.NetworkData.UserName}/";
            }

            if (PrimalOfflineModeState.Enabled)
            {
                return Cache.ReadString(cachePath);
            }

            if (cacheMode == CacheMode.Memory)
            {
                return await GlobalAppState.NetworkData.Client.GetStringAsync(uri);
            }

            // Online string reads skip the hash check, always download, and overwrite the cache
            // with a null hash.
            string data = await GlobalAppState.NetworkData.Client.GetStringAsync(uri);

            Cache.Write(cachePath, data, null);

            return data;
        }

        private static async Task<(byte[] md5, long? size)> GetFileMeta(string uri)
        {
            HttpRequestMessage withFileMeta = new HttpRequestMessage(HttpMethod.Head, uri);
            HttpResponseMessage res = await GlobalAppState.NetworkData.Client.SendAsync(withFileMeta);

            // Only 404 becomes an exception; for any other status the headers are read as they
            // are, and ContentMD5 is null when the response carries no such header.
            if (res.StatusCode == HttpStatusCode.NotFound)
            {
                throw new ResourceNotFoundException("No resource found at URI " + uri);
            }

            byte[] md5 = res.Content.Headers.ContentMD5;
            // Integer division into whole megabytes: 2,500,000 bytes gives 2, and a missing
            // Content-Length leaves size null.
            long? size = res.Content.Headers.ContentLength / 1000000;

            return (md5, size);
        }

        internal static async Task<HttpResponseMessage> SendRequest(HttpRequestMessage request)
        {
            return await GlobalAppState.NetworkData.Client.SendAsync(request);
        }

        internal static async Task<byte[]> GetByteArrayFromNetworkDatePool(string uri, long? size = null)
        {
            byte[] data;

            // A null size compares as false here, so requests with an unknown length use a direct
            // GET.
            if (size > Core.Data.Settings.NetworkSettings.BigFileThresholdMb)
            {
                data = await SASOperations.GetByteArrayFromSAS(uri);
            }
            else
            {
                data = await GlobalAppState.NetworkData.Client.GetByteArrayAsync(uri);
            }

            if (data == null)
                throw new Exception("Request returned null data");

            return data;
        }

        internal static async Task<MemoryStream> GetStreamFromClient(string uri)
        {
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                Stream responseStream = await GlobalAppState.NetworkData.Client.GetStreamAsync(uri);
                await responseStream.CopyToAsync(memoryStream);
                // Rewinding is needed because CopyToAsync leaves the position at the end, and
                // callers would otherwise read nothing.
                memoryStream.Position = 0;

                return memoryStream;
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to get stream from uri {uri} because exception");
                Debug.LogException(e);

                throw;
            }
        }
    }
}
