/*
 * Round-trips settings through SettingsSerializer's JSON file: a saved value is read back, and an
 * unparseable file falls back to defaults, after which the file holds JSON containing RememberMe
 * again.
 */
using System.IO;
using System.Threading.Tasks;
using MelveNex.Core.Data.Settings;
using Xunit;

namespace MelveNex.Tests.Core
{
    public class SettingsSerializerTests
    {
        /// <summary>
        /// Reads TestData.Folder before each test so its getter runs before the serializer is used;
        /// the first test checks the JSON file lies in that folder.
        /// </summary>
        public SettingsSerializerTests() => _ = TestData.Folder;

        [Fact]
        public async Task SavedSettingsAreReadBackFromSettingsJson()
        {
            var settings = new AllSettings();
            // RememberMe defaults to true, as the fallback test shows, so false proves the loaded
            // value came from the file.
            settings.Network.RememberMe.Value = false;

            await SettingsSerializer.Save(settings);
            var loaded = await SettingsSerializer.Load();

            Assert.Equal(Path.Combine(TestData.Folder, "Settings.json"), Path.GetFullPath(SettingsSerializer.JsonFilePath));
            Assert.False(loaded.Network.RememberMe.Value);
        }

        [Fact]
        public async Task UnreadableFileFallsBackToDefaultsAndIsRewritten()
        {
            await File.WriteAllTextAsync(SettingsSerializer.JsonFilePath, "{ not json");

            var loaded = await SettingsSerializer.Load();

            // True is the default, so the broken file was not read into settings.
            Assert.True(loaded.Network.RememberMe.Value);
            Assert.Contains("RememberMe", await File.ReadAllTextAsync(SettingsSerializer.JsonFilePath));

            // A blank file (a write cut short) parses to nothing: defaults too.
            await File.WriteAllTextAsync(SettingsSerializer.JsonFilePath, " \n");
            Assert.True((await SettingsSerializer.Load())?.Network.RememberMe.Value);
            Assert.Contains("RememberMe", await File.ReadAllTextAsync(SettingsSerializer.JsonFilePath));
        }
    }
}
