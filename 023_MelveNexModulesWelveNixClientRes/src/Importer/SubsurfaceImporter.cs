using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using Newtonsoft.Json;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest.Importer
{
    public static class SubsurfaceImporter
    {
        /// <summary>
        /// Asks the gateway for a SAS URI, then uploads the local file straight to blob storage at
        /// "SpaceId/FileName". A non-success response is logged and the method returns without
        /// uploading.
        /// </summary>
        public static async Task UploadFileToImport(string localPath, ImportUserArgs importUserArgsArgs)
        {
            HttpRequestMessage Get_URI_For_SAS =
                new HttpRequestMessage(HttpMethod.Post, "data-flows-le/v3/upload_file/import_dxf");

            string payload = JsonConvert.SerializeObject(importUserArgsArgs);

            Get_URI_For_SAS.Content = new StringContent(payload, Encoding.UTF8, "application/json");
            //get the SAS Uri first
            HttpResponseMessage res = await MelveNexHttpClient.SendRequest(Get_URI_For_SAS);

            if (!res.IsSuccessStatusCode)
            {
                Debug.LogError("Error uploading file" + res.StatusCode + " " + res.ReasonPhrase);
                return;
            }

            string uriResponse = await res.Content.ReadAsStringAsync();
            Debug.Log(uriResponse);
            // get rid of leading and trailng double quotes
            uriResponse = uriResponse.Substring(1, uriResponse.Length - 2);


            //create the URI object
            Uri uri = new Uri(uriResponse);

            //produce the requested blob path based on spaceId and file name 
            var blobPath = importUserArgsArgs.SpaceId + "/" +
                           importUserArgsArgs.FileName;
                           
            await SASOperations.UploadFileFromSAS( FilesHelper.LoadBytesFromLocalFile(localPath), uri,blobPath);
        }

        /// <summary>
        /// This function is supposed to trigger on file import.
        /// Should be called on all uploaded the same time
        /// </summary>
        /// <param name="blobPath">The path to the blob in a form "projectId/fileName.extension" </param>
        public static async Task<bool> TriggerImportingFunction(string blobPath)
        {

            // Only .dxf and .omf are accepted; any other extension throws
            // ArgumentOutOfRangeException before a request is sent.
            var endpointKeyWord = FilesHelper.GetFileExtension(blobPath) switch
            {
                ".dxf" => "import_string",
                ".omf" => "import_binary",
                _ => throw new ArgumentOutOfRangeException()
            };
            
            var url = $"{EndPoints.Subsurface}/{endpointKeyWord}/{blobPath}";
            var res = await GlobalAppState.NetworkData.Client.PostAsync(url,
                new StringContent(""));

            // The return value is true on failure and false on success.
            if (!res.IsSuccessStatusCode)
            {
                Debug.LogError("Error triggering import. Message: " + res.ReasonPhrase);

                 return true;
            }

            return false;
        }
    }
}
