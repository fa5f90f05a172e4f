/*
 * Reads and writes a user's projects, space metadata and license against a versioned data-flows
 * path, parsing JSON replies with Newtonsoft. Reads go through MelveNexHttpClient.GetString with a
 * cache mode: fixed for the project list and license, per-project from DeviceData for metadata.
 * Writes serialize objects to JSON and post them through NetworkData.Client via two small helpers
 * that log and rethrow transport errors. Metadata writes also update Cache directly, so later
 * cached reads of the same space see the new data. Creating a project fans out into three
 * concurrent writes, including a blob container request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient.Rest.Gate;
using MelveNex.Modules.WelveNixClient.Rest.Requests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient.Rest
{
    /// <summary>
    /// Project, metadata and license requests against the data-flows backend, reading through
    /// MelveNexHttpClient's cache and writing with NetworkData.Client.
    /// </summary>
    internal static class UserProjectRequests
    {
        [Obsolete]
        private const string EndpointLegacy = "cosmos-le/v1";
        private static string Endpoint => "data-flows-le/v3";
        internal static async Task<List<AvailableProjectItem>> GetAvailableProjects()
        {
            var getStringTask =
                MelveNexHttpClient.GetString(Endpoint + "/available_projects/", CacheMode.DirtyIfStaleOrMissing, true);

            var availableProjectsList =
                JArray.Parse(await getStringTask).Select(items => JsonConvert.DeserializeObject<AvailableProjectItem>(items.ToString())).ToList();

            return availableProjectsList;

        }

        internal static async Task<SpaceMetaData> GetProjectMetaData(string projectId)
        {
            var endPoint = Endpoint +"/space_meta/" + projectId;
            SpaceMetaData spaceMetaData;
            try
            {
                // The cache mode is chosen per project, so two spaces can be read with different
                // freshness rules.
                var cacheMode = DeviceData.GetProjectCacheControlMode(projectId);    
                var getStringTask = MelveNexHttpClient.GetString(endPoint, cacheMode, false);
                var metaDataAsString = await getStringTask; // return - JSON
                spaceMetaData = JsonConvert.DeserializeObject<SpaceMetaData>(metaDataAsString);
            }
            catch (HttpRequestException httpRequestException)
            {
                Debug.LogException(httpRequestException);
                throw;
            }

            return spaceMetaData;
        }

        internal static async Task<LicenseItem> GetAssignedLicense(string assignedUserId)
        {
            var getStringTask =
                MelveNexHttpClient.GetString(Endpoint + "/licenses/", CacheMode.DirtyIfStaleOrMissing, false);
            var licenseInfo =
                await getStringTask;

            // The backend answers this exact plain-text body for a user without a record. It is
            // mapped to a free license because that body would not deserialize as a LicenseItem.
            if (licenseInfo == "User not found")
            {
                return new LicenseItem() { LicenseType = "free" };
            }

            var licenseItem = JsonConvert.DeserializeObject<LicenseItem>(licenseInfo);

            return licenseItem;
        }
        
        internal static async Task PostNewProject(List<AvailableProjectItem> availableProjects, SpaceMetaData spaceMetaData)
        {
            // All three requests start before any is awaited, so they run concurrently. If
            // PostAvailableProjects throws its rights check, the exception happens before the
            // other two start. With WhenAll, the await rethrows the first failure after all three
            // have finished.
            var postAvailableProjects = PostAvailableProjects(availableProjects);
            var postProjectMeta = PostProjectMeta(spaceMetaData);
            var createBlob = BlobRequests.CreateNewContainerInBlob(spaceMetaData.SpaceId);
            await Task.WhenAll(postAvailableProjects, postProjectMeta, createBlob);
        }

        internal static Task PostAvailableProjects(List<AvailableProjectItem> availableProjects)
        {
            // This check throws synchronously when the method is called, not inside the returned
            // Task.
            if(!AppConfig.AppliedMods.HasFlag(WelveNixMods.WriteToUser))
                throw new Exception("Cannot post available projects without rights to write to user data.");
            var endPoint = Endpoint + "/available_projects/";
            var stringContent = new StringContent(JsonConvert.SerializeObject(availableProjects), Encoding.UTF8, "application/json"); //Post Request
            
            return PostAsyncAndCatch(NetworkData.Client, endPoint, stringContent);
        }

        public static async Task PatchUserWithNewSpace(string email, AvailableProjectItem availableProjectItem)
        {
            var endPoint = Endpoint + "/share_space/" + email;
            var stringContent = new StringContent(JsonConvert.SerializeObject(availableProjectItem), Encoding.UTF8, "application/json"); //Post Request
            // Unlike PostAsyncAndCatch, this helper reads the body and raises on a non-success
            // status, so a rejected share surfaces to the caller.
            await PatchAsyncAndCatch(NetworkData.Client, endPoint, stringContent);

        }

        internal static Task PostProjectMeta(SpaceMetaData spaceMetaData)
        {
            var spaceId = spaceMetaData.SpaceId;
            var endPoint = Endpoint + "/space_meta/" + spaceId;
            var stringContent = JsonConvert.SerializeObject(spaceMetaData); //Post Request
            // The cache is written before the POST is sent, so the local copy changes even if the
            // request later fails. The key combines the project's cache mode, "/GetString/" and
            // the endpoint path.
            Cache.Write(DeviceData.GetProjectCacheControlMode(spaceId) + "/GetString/" + endPoint,stringContent);
            var content = new StringContent(stringContent, Encoding.UTF8, "application/json");

            return PostAsyncAndCatch(NetworkData.Client, endPoint, content);
        }

        internal static Task PostCloneSpace(string spaceId)
        {
            var requestBody = new RequestBody();
            requestBody.UserId = SignedUserData.UserId;
            requestBody.ProjectId = spaceId;
            
            var endPoint = "data-flows-le/v3/CloneSpaceOrchestration_HttpStart";
            
            var content = new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json"); //Post Request

            return PostAsyncAndCatch(NetworkData.Client, endPoint, content);
        }
        
        /// <summary>
        /// JsonProperty maps the properties to the snake_case names user_id and project_id in the
        /// JSON body.
        /// </summary>
        private class RequestBody
        {
            [JsonProperty("user_id")]
            public string UserId { get; set; }
            [JsonProperty("project_id")]
            public string ProjectId { get; set; }
        }

        /// <summary>
        /// Only exceptions thrown while sending are logged and rethrown. A response with an error
        /// status is just logged and counts as completed.
        /// </summary>
        private static async Task PostAsyncAndCatch(HttpClient httpClient, string endpoint,
            HttpContent stringContent)
        {
            try
            {
                var postRequest = await httpClient.PostAsync(endpoint, stringContent); //Get Response
                Debug.Log(postRequest);
            }
            catch (HttpRequestException httpRequestException)
            {
                Debug.Log(httpRequestException);
                throw httpRequestException;
            }
        }
        private static async Task PatchAsyncAndCatch(HttpClient httpClient, string endpoint,
            HttpContent stringContent)
        {
            try
            {
                // The request goes out as a POST. A non-success reply is turned into an
                // HttpRequestException whose message is the response body, and the catch below
                // logs that exception and rethrows it.
                var responseString = await httpClient.PostAsync(endpoint, stringContent);
                var response = await responseString.Content.ReadAsStringAsync();
                if (responseString.IsSuccessStatusCode)
                {
                    Debug.Log(response);
                }
                else
                {
                    throw new HttpRequestException(response);
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                Debug.Log(httpRequestException);
                throw httpRequestException;
            }
        }
    }
}
