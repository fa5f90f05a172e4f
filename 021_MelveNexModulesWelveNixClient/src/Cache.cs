using System;
using System.IO;
using System.Linq;
using System.Text;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Modules.WelveNixClient.Rest;
using Microsoft.Azure.Cosmos;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient
{
    /// <summary>
    /// Local cache of server answers, kept as files under Application.persistentDataPath/RestCache.
    /// REST entries are keyed "{CacheMode}/{GetByteArray|GetStream|GetString}/{relative uri}"; each
    /// key is a file holding the data, with the remote hash (Content-MD5) beside it in "*.md5".
    /// Cosmos items are kept as "cosmos/{container}/{partition key}/{id}.json".
    /// </summary>
    public static class Cache
    {
        private const string DataExtension = ".data";
        private const string HashExtension = ".md5";
        private static readonly object FileLock = new object();

        public static string RootPath => Path.Combine(Application.persistentDataPath, "RestCache");

        #region REST entries

        public static CacheStatus Status(string key, byte[] remoteHash)
        {
            string dataPath = DataPath(key);
            if (!File.Exists(dataPath))
            {
                return CacheStatus.Missing;
            }

            string hashPath = dataPath + HashExtension;
            if (!File.Exists(hashPath))
            {
                return CacheStatus.DataCached;
            }

            byte[] cachedHash = File.ReadAllBytes(hashPath);
            // Without a remote hash nothing proves the cached copy is current.
            bool isCurrent = remoteHash != null && remoteHash.Length > 0 && cachedHash.SequenceEqual(remoteHash);
            return isCurrent ? CacheStatus.DataAndHashCachedAndCurrent : CacheStatus.DataAndHashCached;
        }

        public static void Write(string key, byte[] data, byte[] hash)
        {
            if (data == null)
            {
                return;
            }

            string dataPath = DataPath(key);
            lock (FileLock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(dataPath));
                    File.WriteAllBytes(dataPath, data);
                    string hashPath = dataPath + HashExtension;
                    // A null hash means "not known": an old hash must not vouch for new data.
                    if (hash == null)
                    {
                        File.Delete(hashPath);
                    }
                    else
                    {
                        File.WriteAllBytes(hashPath, hash);
                    }
                }
                catch (IOException e)
                {
                    Debug.LogWarning($"Cache write failed for {key}: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Writes the whole stream and rewinds it, so the caller still reads it from the start.
        /// </summary>
        public static void Write(string key, MemoryStream stream, byte[] hash)
        {
            if (stream == null)
            {
                return;
            }

            Write(key, stream.ToArray(), hash);
            stream.Position = 0;
        }

        public static void Write(string key, string data, byte[] hash = null)
        {
            if (data == null)
            {
                return;
            }

            Write(key, Encoding.UTF8.GetBytes(data), hash);
        }

        /// <summary>
        /// Throws ResourceNotFoundException when the key was never cached.
        /// </summary>
        public static byte[] ReadByteArray(string key)
        {
            string dataPath = DataPath(key);
            lock (FileLock)
            {
                if (!File.Exists(dataPath))
                {
                    throw new ResourceNotFoundException("No cached resource for " + key);
                }

                return File.ReadAllBytes(dataPath);
            }
        }

        public static MemoryStream ReadStream(string key)
        {
            return new MemoryStream(ReadByteArray(key));
        }

        public static string ReadString(string key)
        {
            return Encoding.UTF8.GetString(ReadByteArray(key));
        }

        #endregion

        #region Cosmos items

        /// <summary>
        /// Returns null when the item was never cached.
        /// </summary>
        public static string ReadJson(string id, PartitionKey partitionKey, Container container)
        {
            string path = JsonPath(id, partitionKey, container);
            lock (FileLock)
            {
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        public static void WriteJson(string json, string id, PartitionKey partitionKey, Container container)
        {
            if (json == null)
            {
                return;
            }

            string path = JsonPath(id, partitionKey, container);
            lock (FileLock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, json);
                }
                catch (IOException e)
                {
                    Debug.LogWarning($"Cache write failed for item {id}: {e.Message}");
                }
            }
        }

        #endregion

        #region Offline availability

        /// <summary>
        /// Bytes held by the entries of spaces made available offline (cache mode Permanet).
        /// </summary>
        public static long MeasureSizeInBytes(CacheMode cacheMode)
        {
            string folder = Path.Combine(RootPath, cacheMode.ToString());
            if (!Directory.Exists(folder))
            {
                return 0;
            }

            return new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
        }

        /// <summary>
        /// Deletes the entries of one space kept in the given mode: its blobs under
        /// ".../container/{projectId}" and its space meta.
        /// </summary>
        public static void DeleteProject(CacheMode cacheMode, string projectId)
        {
            string modeFolder = Path.Combine(RootPath, cacheMode.ToString());
            if (!Directory.Exists(modeFolder))
            {
                return;
            }

            lock (FileLock)
            {
                foreach (string methodFolder in Directory.GetDirectories(modeFolder))
                {
                    string blobs = Path.Combine(methodFolder, "container", Sanitize(projectId));
                    if (Directory.Exists(blobs))
                    {
                        Directory.Delete(blobs, true);
                    }

                    string meta = Path.Combine(methodFolder, "data-flows-le", "v3", "space_meta", Sanitize(projectId) + DataExtension);
                    if (File.Exists(meta))
                    {
                        File.Delete(meta);
                        File.Delete(meta + HashExtension);
                    }
                }
            }
        }

        #endregion

        private static string DataPath(string key)
        {
            string[] segments = key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Sanitize).ToArray();
            return Path.Combine(RootPath, Path.Combine(segments)) + DataExtension;
        }

        private static string JsonPath(string id, PartitionKey partitionKey, Container container)
        {
            string containerId = container?.Id ?? "container";
            return Path.Combine(RootPath, "cosmos", Sanitize(containerId), Sanitize(partitionKey.ToString()),
                Sanitize(id) + ".json");
        }

        /// <summary>
        /// Keeps a key segment a single plain file name: characters a file system refuses (and the
        /// query part of a uri) become '_', and "." / ".." cannot climb out of the cache folder.
        /// </summary>
        private static string Sanitize(string segment)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '?', '&', '=', ':', '*', '"', '\\' }).ToArray();
            var builder = new StringBuilder(segment.Length);
            foreach (char c in segment)
            {
                builder.Append(invalid.Contains(c) ? '_' : c);
            }

            string result = builder.ToString();
            return result == "." || result == ".." || result.Length == 0 ? "_" + result : result;
        }
    }
}
