/*
 * Round-trips the device cache through its JSON file and checks what a guest account leaves in
 * that file. Both tests work on the static DeviceData and LocalCache state and on one file under
 * TestData.Folder. Values one test stores can therefore still be there when the other test runs.
 */
using System.IO;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.MelveNexRoutines;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelveNex.Tests.Core
{
    public class LocalCacheTests
    {
        /// <summary>
        /// This is the file the tests expect Save to write and Load to read; the guest test parses
        /// it directly.
        /// </summary>
        private readonly string _cacheFile = Path.Combine(TestData.Folder, "MelveNex", "LocalCache.json");

        [Fact]
        public void CacheModesAndOfflineSpacesSurviveSaveAndLoad()
        {
            LocalCache.SetProjectCacheControlMode("space-1", CacheMode.AlwaysCache);
            DeviceData.ProjectsAvailableOffline.Add("space-1");
            LocalCache.Save();

            // The in-memory collections are cleared first, so the assertions after Load prove the
            // values came back from the file.
            DeviceData.ProjectCacheControlModes.Clear();
            DeviceData.ProjectsAvailableOffline.Clear();
            LocalCache.Load();

            Assert.True(File.Exists(_cacheFile));
            Assert.Equal(CacheMode.AlwaysCache, DeviceData.GetProjectCacheControlMode("space-1"));
            Assert.Contains("space-1", DeviceData.ProjectsAvailableOffline);
        }

        [Fact]
        public void GuestAccountIsNeverStoredWithItsToken()
        {
            DeviceData.Data.userName = "guestviewer@sample-vendor.example";
            DeviceData.Data.refreshToken = "guest-token";

            LocalCache.Save();

            var saved = JObject.Parse(File.ReadAllText(_cacheFile));
            // The guest's address is saved as a fixed generic address, and its refresh token is
            // saved as an empty string.
            Assert.Equal("name@domain.com", (string)saved["userName"]);
            Assert.Equal("", (string)saved["refreshToken"]);
        }
    }
}
