using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelveNex.Tests.SpacesJobs.SpacesInput;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SpacesJobsStart
{
    /// <summary>
    /// Jobs B.10 and B.11 (the spaces list, a row selecting its space) and A.8 (the reconnect pop-up) after the automatic sign-in at the start. Its own area: the program starts on a data
    /// folder where alice's earlier session saved her refresh token ("remember me", the default), so the start signs her in.
    /// </summary>
    public class ReconnectAfterStartTests
    {
        [Fact]
        public void AfterTheAutomaticSignInAtTheStartALostConnectionShowsTheReconnectPopUp()
        {
            Assert.True(StandInServers.Running);
            using var http = new HttpClient();
            var answer = http.PostAsync(new System.Uri(NetworkData.Client.BaseAddress, "user/v5/login_b2c_license"), new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = Alice, ["password"] = AlicePassword
            })).Result.Content.ReadAsStringAsync().Result;
            Directory.CreateDirectory(Path.Combine(TestData.Folder, "MelveNex"));
            File.WriteAllText(Path.Combine(TestData.Folder, "MelveNex", "LocalCache.json"), JsonConvert.SerializeObject(
                new LocalCacheData { userName = Alice, refreshToken = (string)JObject.Parse(answer)["refresh_token"] }));

            // Nine more spaces in alice's list (as earlier sessions left them), listed at the start within its first frames.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JObject.Parse(answer)["access_token"]);
            var listUri = new System.Uri(NetworkData.Client.BaseAddress, "data-flows-le/v3/available_projects/");
            string before = http.GetStringAsync(listUri).Result;
            string tag = System.Guid.NewGuid().ToString("N")[..6];
            var added = Enumerable.Range(1, 9).Select(i => new AvailableProjectItem($"Start{i}-{tag}", System.Guid.NewGuid().ToString("N"), Alice, null, "14/12/2026")).ToList();
            foreach (var item in added)
                http.PostAsync(new System.Uri(listUri, "../space_meta/" + item.SpaceId), new StringContent(JsonConvert.SerializeObject(new SpaceMetaData(item)))).Result.EnsureSuccessStatusCode();
            http.PostAsync(listUri, new StringContent(JsonConvert.SerializeObject(JsonConvert.DeserializeObject<List<AvailableProjectItem>>(before).Concat(added)))).Result.EnsureSuccessStatusCode();

            MelveNex.Tests.UIJobs.TypedInput.Start(); // the program's start
            Until(() => SignedUserData.LoggedIn && !LoginPanelDisplayed, "signed in at the start");
            Until(() => Rows().Length == AvailableProjects.List.Count && added.All(p => AvailableProjects.SpaceIsAvailable(p.SpaceId)), "the spaces listed");
            Assert.Equal(AvailableProjects.List.Select(p => p.Name), Rows());
            foreach (var item in added) Select(new SpaceMetaData(item)); // each row selects its own space
            http.PostAsync(listUri, new StringContent(before)).Result.EnsureSuccessStatusCode();
            OnTheMainThread(() => NetworkData.ServerConnectionLost = true); // as a sync that finds no server marks it

            Until(() => Show("popup-window-parent").Contains("Unable to get connection"), "the reconnect pop-up");
        }
    }
}
