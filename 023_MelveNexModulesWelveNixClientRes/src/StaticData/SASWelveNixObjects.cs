/*
 * Uploads a mesh to blob storage in two stages. First the upload parameters are posted as JSON to
 * obtain a SAS URI, then the serialized mesh (.le), its header (.json) and, if present, its
 * texture (.png) are written through that URI under the given path.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.StaticData
{
    public static class SASWelveNixObjects
    {
        public static async Task Upload(string blobPathWithoutExtension, WelveNixUnstructRawData welveNixUnstructRawData, UploadLEParams uploadLeParams)
        {
            HttpResponseMessage response = await MelveNexHttpClient.SendRequest(new HttpRequestMessage(HttpMethod.Post, "data-flows-le/v3/upload_le") { Content = new StringContent(JsonConvert.SerializeObject(uploadLeParams), Encoding.UTF8, "application/json") });



            if (!response.IsSuccessStatusCode)
            {
                Debug.LogError("Error uploading file" + response.StatusCode + " " + response.ReasonPhrase);
                // On failure nothing is uploaded and the caller receives an exception.
                throw new HttpRequestException("Error uploading file " + response.StatusCode + " " + response.ReasonPhrase);
            }

            var content = await response.Content.ReadAsStringAsync();

            // Drops the first and last characters of the body, such as the quotes around a JSON
            // string value, so that only the URI text is parsed.
            content = content.Substring(1, content.Length - 2);
            var sas = new Uri(content);

            var le = welveNixUnstructRawData.Mesh.Serialize(welveNixUnstructRawData.Header);



            // The uploads run one after another, so if the .le write fails, the .json and .png are
            // never written.
            await SASOperations.UploadFileFromSAS(le, sas, blobPathWithoutExtension + ".le");
            await SASOperations.UploadJsonFromSAS(JsonConvert.SerializeObject(welveNixUnstructRawData.Header), sas, blobPathWithoutExtension + ".json");

            // The texture is optional; when there is no texture stream, the mesh is stored with
            // only its .le and .json blobs.
            if (welveNixUnstructRawData.TextureMemoryStream != null)
            {
                await SASOperations.UploadMemoryStreamFromSAS(welveNixUnstructRawData.TextureMemoryStream, sas, blobPathWithoutExtension + ".png");
            }

        }
    }
}
