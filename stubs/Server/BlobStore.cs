// Stand-in for the app's REST gateway (blob part): each space's files live in a container of the
// Azurite blob service (path-style, well-known dev account), read and written for the gateway's
// container/ routes, and handed out to the client as SAS URIs made with BlobSasBuilder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Azure;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;

namespace MelveNex.StandIn.Server
{
    public sealed class BlobStore
    {
        /// <summary>Azurite's well-known development account (public, documented by Azurite).</summary>
        public const string DevAccount = "devstoreaccount1";
        public const string DevKey =
            "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

        /// <summary>The container that import uploads (DXF/OMF) go to, as "{spaceId}/{file}".</summary>
        public const string ImportsContainer = "subsurface-imports";

        private static readonly Regex ValidContainer = new Regex("^[a-z0-9](?:[a-z0-9]|-(?=[a-z0-9])){2,62}$");
        private static readonly TimeSpan SasLifetime = TimeSpan.FromHours(2);

        private readonly BlobServiceClient _service;

        public BlobStore(string blobEndpoint)
        {
            _service = new BlobServiceClient(new Uri(blobEndpoint.TrimEnd('/')),
                new StorageSharedKeyCredential(DevAccount, DevKey));
        }

        /// <summary>
        /// The container that holds a space's files: the space id itself when it is a valid
        /// container name (e.g. a GUID in "N" form), otherwise a name made from its hash.
        /// </summary>
        public static string ContainerName(string spaceId)
        {
            if (ValidContainer.IsMatch(spaceId))
            {
                return spaceId;
            }

            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(spaceId));
            return "s" + Convert.ToHexString(hash).ToLowerInvariant().Substring(0, 40);
        }

        public BlobContainerClient Container(string spaceId)
        {
            return _service.GetBlobContainerClient(ContainerName(spaceId));
        }

        /// <summary>Creates the space's container; false when it already existed.</summary>
        public async Task<bool> CreateContainer(string spaceId)
        {
            Response<BlobContainerInfo> created = await Container(spaceId).CreateIfNotExistsAsync();
            return created != null;
        }

        /// <summary>Size, MD5 and content type of a stored blob, or null when there is none.</summary>
        public async Task<(long Length, byte[] Md5, string ContentType)?> Meta(string spaceId, string path)
        {
            BlobClient blob = Container(spaceId).GetBlobClient(path);
            try
            {
                BlobProperties properties = (await blob.GetPropertiesAsync()).Value;
                byte[] md5 = properties.ContentHash;
                if (md5 == null || md5.Length == 0)
                {
                    // Blobs put together from blocks carry no MD5: work it out once and keep it.
                    byte[] content = (await blob.DownloadContentAsync()).Value.Content.ToArray();
                    md5 = MD5.HashData(content);
                    await blob.SetHttpHeadersAsync(new BlobHttpHeaders
                    {
                        ContentHash = md5,
                        ContentType = properties.ContentType
                    });
                }

                return (properties.ContentLength, md5, properties.ContentType);
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
                return null;
            }
        }

        /// <summary>The stored bytes, MD5 and content type, or null when there is nothing stored.</summary>
        public async Task<(byte[] Content, byte[] Md5, string ContentType)?> Read(string spaceId, string path)
        {
            BlobClient blob = Container(spaceId).GetBlobClient(path);
            try
            {
                BlobDownloadResult result = (await blob.DownloadContentAsync()).Value;
                byte[] content = result.Content.ToArray();
                byte[] md5 = result.Details.ContentHash;
                if (md5 == null || md5.Length == 0)
                {
                    md5 = MD5.HashData(content);
                }

                return (content, md5, result.Details.ContentType);
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
                return null;
            }
        }

        /// <summary>Stores the bytes (replacing what was there) with their MD5; creates the container if needed.</summary>
        public async Task Write(string spaceId, string path, byte[] content, string contentType)
        {
            BlobContainerClient container = Container(spaceId);
            await container.CreateIfNotExistsAsync();
            await container.GetBlobClient(path).UploadAsync(new BinaryData(content), new BlobUploadOptions
            {
                HttpHeaders = new BlobHttpHeaders
                {
                    ContentHash = MD5.HashData(content),
                    ContentType = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType
                }
            });
        }

        /// <summary>Copies every blob of one space's container into another's (the clone orchestration).</summary>
        public async Task CopySpace(string fromSpaceId, string toSpaceId)
        {
            BlobContainerClient from = Container(fromSpaceId);
            BlobContainerClient to = Container(toSpaceId);
            await to.CreateIfNotExistsAsync();
            if (!(await from.ExistsAsync()).Value)
            {
                return;
            }

            var names = new List<string>();
            await foreach (BlobItem item in from.GetBlobsAsync())
            {
                names.Add(item.Name);
            }

            foreach (string name in names)
            {
                BlobDownloadResult result = (await from.GetBlobClient(name).DownloadContentAsync()).Value;
                await Write(toSpaceId, name, result.Content.ToArray(), result.Details.ContentType);
            }
        }

        /// <summary>Read-only SAS URI of one blob of a space (route get_blob_sas).</summary>
        public Uri BlobReadSas(string spaceId, string path)
        {
            var builder = new BlobSasBuilder
            {
                BlobContainerName = ContainerName(spaceId),
                BlobName = path,
                Resource = "b",
                StartsOn = DateTimeOffset.UtcNow.AddMinutes(-5),
                ExpiresOn = DateTimeOffset.UtcNow.Add(SasLifetime)
            };
            builder.SetPermissions(BlobSasPermissions.Read);
            return Signed(Container(spaceId).GetBlobClient(path).Uri, builder);
        }

        /// <summary>
        /// Read/write SAS URI of a whole container (routes upload_le and upload_file), creating the
        /// container first.
        /// </summary>
        public async Task<Uri> ContainerWriteSas(string containerName)
        {
            BlobContainerClient container = _service.GetBlobContainerClient(containerName);
            await container.CreateIfNotExistsAsync();
            var builder = new BlobSasBuilder
            {
                BlobContainerName = containerName,
                Resource = "c",
                StartsOn = DateTimeOffset.UtcNow.AddMinutes(-5),
                ExpiresOn = DateTimeOffset.UtcNow.Add(SasLifetime)
            };
            builder.SetPermissions(BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Add |
                                   BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Write |
                                   BlobContainerSasPermissions.List);
            return Signed(container.Uri, builder);
        }

        /// <summary>
        /// Moves an uploaded import file ("{spaceId}/{file}" in the imports container) into the
        /// space's container as "imports/{file}" and returns its bytes (SurfaceImport turns them
        /// into a mesh). Null when nothing was uploaded.
        /// </summary>
        public async Task<byte[]> StoreImport(string spaceId, string fileName)
        {
            BlobClient uploaded = _service.GetBlobContainerClient(ImportsContainer)
                .GetBlobClient(spaceId + "/" + fileName);
            try
            {
                BlobDownloadResult result = (await uploaded.DownloadContentAsync()).Value;
                byte[] content = result.Content.ToArray();
                await Write(spaceId, "imports/" + fileName, content, result.Details.ContentType);
                return content;
            }
            catch (RequestFailedException e) when (e.Status == 404)
            {
                return null;
            }
        }

        private static Uri Signed(Uri resource, BlobSasBuilder builder)
        {
            var uri = new BlobUriBuilder(resource)
            {
                Sas = builder.ToSasQueryParameters(new StorageSharedKeyCredential(DevAccount, DevKey))
            };
            return uri.ToUri();
        }
    }
}
