/*
 * Uploads a DXF file in two steps. It first posts the import parameters as JSON, and the reply
 * names an upload URI. It then sends the local file's bytes to that URI under a SpaceId/FileName
 * path. A non-success reply is logged and the method returns without uploading.
 */
using MelveNex.Core.Data;
using MelveNex.Core.MelveNexRoutines.Helpers;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.Importer
{
    public static class DXFImporter
    {
        public static async Task UploadDXFFile(string localPath, Core.Data.ImportingParametersSchema.ImportDXFParams importDXFArgs)
        {
            var message = new HttpRequestMessage(HttpMethod.Post, $"data-flows-le/v2/upload_file/import_dxf");
            string mydata = JsonConvert.SerializeObject(importDXFArgs);
            message.Content = new StringContent(mydata, Encoding.UTF8, "application/json");
            var response = await Gate.MelveNexHttpClient.SendRequest(message);
            if (!response.IsSuccessStatusCode)
            {
                Debug.LogError("Error uploading file" + response.StatusCode + " " + response.ReasonPhrase);
                return;
            }
            string responseData = await response.Content.ReadAsStringAsync();

            Debug.Log(responseData);
            responseData = responseData.Substring(1, responseData.Length - 2);
            var res = new System.Uri(responseData);
            // The file is read from disk only after the URI has been obtained.
            await Gate.SASOperations.UploadFileFromSAS(FilesHelper.LoadBytesFromLocalFile(localPath), res, $"{importDXFArgs.SpaceId}/{importDXFArgs.FileName}");
        }
    }
}
