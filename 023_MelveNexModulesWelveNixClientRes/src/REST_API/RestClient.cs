using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MelveNex.Core.Data.WelveNix;
using Newtonsoft.Json;

namespace ElvaRix.Modules.REST_API
{
    /// <summary>
    /// Calls to compute services outside the gateway (e.g. the geomodel computation), which answer
    /// with WelveNix objects.
    /// </summary>
    public static class RestClient
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        /// <summary>
        /// Posts the JSON body and returns the answer's bytes; a failure status throws.
        /// </summary>
        public static async Task<byte[]> GetBytes(string url, string json)
        {
            using var content = new StringContent(json, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await Client.PostAsync(url, content);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync();
        }

        /// <summary>
        /// Reads consecutive WelveNix objects, each stored as a little-endian int32 length and the
        /// UTF-8 header JSON, then a little-endian int32 length and the .le body. The first object
        /// is the surface, the second (if any) the octree level.
        /// </summary>
        public static (WelveNixUnstructRawData surface, WelveNixUnstructRawData octreeLevel) ParseMultipleWelveNixObjects(byte[] data)
        {
            var objects = new List<WelveNixUnstructRawData>();
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    string headerJson = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                    byte[] body = reader.ReadBytes(reader.ReadInt32());
                    var header = JsonConvert.DeserializeObject<WelveNixMeshHeader>(headerJson);
                    objects.Add(new WelveNixUnstructRawData(header, new WelveNixMesh(header, body)));
                }
            }

            if (objects.Count == 0)
            {
                throw new InvalidDataException("The answer holds no WelveNix object.");
            }

            return (objects[0], objects.Count > 1 ? objects[1] : null);
        }
    }
}
