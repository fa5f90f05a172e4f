/*
 * Asks the Multiplay allocations API to start a game server for a space. AllocateServer checks
 * that the space id parses as a GUID. AllocateGameServerAsync then gets a bearer token for the
 * service account through GetBearerTokenAsync, posts a queue allocation request for the configured
 * project, environment and fleet, and passes the response body back to be logged. Both requests
 * use the one shared HttpClient, and a non-success status code is logged and turned into null
 * rather than thrown.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using MelveNex.Core.GlobalAppState;
using Newtonsoft.Json;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer.ServerAllocation
{
    public static class ServerAllocator
    {
        /// <summary>
        /// One client serves every request, so connections are reused instead of opened per call.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        // The service account's key is read from the environment of the machine that allocates, never built in.
        private static string keyId = Environment.GetEnvironmentVariable("UNITY_SERVICE_ACCOUNT_KEY_ID");
        private static string keySecret = Environment.GetEnvironmentVariable("UNITY_SERVICE_ACCOUNT_KEY_SECRET");
        private static string projectId = "<PROJECT_ID>";
        private static string environmentId = "<ENVIRONMENT_ID>";
        private static string fleetId = "<FLEET_ID>";

        /// <summary>
        /// The addresses of the token exchange and of the Multiplay allocations API, each ending in a slash.
        /// </summary>
        public static string ServicesUrl = "https://services.api.unity.com/";
        public static string MultiplayUrl = "https://multiplay.services.api.unity.com/";

        
        /// <summary>
        /// Json.NET writes these field names as the JSON keys, and fields left unset are still
        /// written, so strings go out as null.
        /// </summary>
        [Serializable]
        public class QueueAllocationRequest
        {
            public string allocationId;
            public int buildConfigurationId;
            public string payload;
            public string regionId;
            public bool restart;
            public string SpaceId;
        }

        static async Task<string> GetBearerTokenAsync(string clientId, string clientSecret)
        {
            string bearerToken = null;
            
            // Project and environment go in the query string, while the credentials travel only in
            // the header below.
            var request = new HttpRequestMessage(HttpMethod.Post, ServicesUrl + "auth/v1/token-exchange?projectId="+projectId+"&environmentId="+environmentId);
            // HTTP Basic credentials are the id and secret joined by a colon and Base64-encoded,
            // so id "a" and secret "b" become "a:b" and then "YTpi". Any non-ASCII character is
            // encoded as "?".
            var authToken = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{clientId}:{clientSecret}"));
            request.Headers.Add("Authorization", "Basic " + authToken);

            var response = await httpClient.SendAsync(request);

            if (response.IsSuccessStatusCode)
            {
                var responseStr = await response.Content.ReadAsStringAsync();
                // The body is read as a flat string map. If it has no accessToken key, TryGetValue
                // leaves bearerToken null and null is returned.
                var responseJObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseStr);

                responseJObject.TryGetValue("accessToken", out bearerToken);
                return bearerToken;
            }
            
            Debug.LogError($"{response.StatusCode}: {response.ReasonPhrase}");
            return null;
        }
        
        static async Task<string> AllocateGameServerAsync(string spaceId)
        {
            string url = $"{MultiplayUrl}v1/allocations/projects/{projectId}/environments/{environmentId}/fleets/{fleetId}/allocations";
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
            
            // A new token is fetched for every allocation, and nothing caches it between calls.
            var bearerToken = await GetBearerTokenAsync(keyId, keySecret);
            requestMessage.Headers.Add("Authorization", "Bearer " + bearerToken);

            // The space id is sent as the allocation id, while payload and SpaceId are left unset.
            var requestBody = JsonConvert.SerializeObject(
                new QueueAllocationRequest
                {
                    allocationId = spaceId,
                    buildConfigurationId = 1243292,
                    regionId = "f08207f1-3f72-4ae6-b75b-633fa6d457c0",
                    restart = true
                }
            );
            
            requestMessage.Content = new StringContent(requestBody, Encoding.UTF8, "application/json");
        
            var response = await httpClient.SendAsync(requestMessage);
            
            // On success, the raw JSON body is returned without being parsed. On failure, the
            // status goes to the debug log and a plain message is added to the user log.
            if (response.IsSuccessStatusCode)
            {
                var responseStr = await response.Content.ReadAsStringAsync();
                return responseStr;
            }

            Debug.LogError($"{response.StatusCode}: {response.ReasonPhrase}");
            UserLog.AddMessage("something went wrong while allocating the server.");
            return null;
        }

        /// <summary>
        /// Callers can't await this or see its result, which only reaches the debug log.
        /// </summary>
        public static async void AllocateServer(string spaceId)
        {
            // Only a GUID-shaped id goes any further. For example,
            // "3f2504e0-4f89-11d3-9a0c-0305e82c3301" passes, while "space-1" is rejected before
            // any HTTP call is made.
            if (!Guid.TryParse(spaceId, out _))
            {
                Debug.LogError("the spaceID is not a valid UUID. No Server will be allocated for this space");
                return;
            }
            
            Debug.Log(await AllocateGameServerAsync(spaceId)); 
        }
    }
}
