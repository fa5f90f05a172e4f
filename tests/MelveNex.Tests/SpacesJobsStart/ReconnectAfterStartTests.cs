using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SpacesJobsStart
{
    /// <summary>
    /// Job A.8 (the reconnect pop-up) after the automatic sign-in at the start. Its own area: the program starts on a data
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

            MelveNex.Tests.UIJobs.TypedInput.Start(); // the program's start
            Until(() => SignedUserData.LoggedIn && !LoginPanelDisplayed, "signed in at the start");
            OnTheMainThread(() => NetworkData.ServerConnectionLost = true); // as a sync that finds no server marks it

            Until(() => Show("popup-window-parent").Contains("Unable to get connection"), "the reconnect pop-up");
        }
    }
}
