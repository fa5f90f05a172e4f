using System;
using System.Linq;
using MelveNex.API.User;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using MelveNex.AppState;
using SpaceJobsTests = MelveNex.Tests.UIJobs.SpaceJobsTests;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SyncJobs
{
    /// <summary>
    /// Alice's space with two meshes (the API area's seeded "rock" and a "slab"), seeded once on the stand-in servers
    /// with another space listed first, and opened from the projects list for a job as the UI jobs open theirs
    /// (SpaceJobsTests.InTheLoadedSeededSpace: Basic mods for the job's call only).
    /// </summary>
    internal static class SyncSpace
    {
        /// <summary>
        /// Opens the space with the load button, runs the job in it with Basic mods, and closes it with the unload
        /// button, through SpaceJobsTests.InTheLoadedSeededSpace, given the time a load takes on a busy machine.
        /// </summary>
        public static void InTheOpenedSpace(Action<MelveNexSpace> job)
        {
            SignInAlice();
            SpaceJobsTests._seeded ??= Seed();
            Lines("click qb-button-projects");
            Until(() => AvailableProjects.List.Any(p => p.SpaceId == SpaceJobsTests._seeded.SpaceId), "alice's spaces listed");
            // The projects panel closed once the space is open: the inspector's lists and windows uncovered.
            SpaceJobsTests.InTheLoadedSeededSpace(space =>
            {
                Lines("click qb-button-projects");
                job(space);
            }, loadSeconds: 90, unloadSeconds: 60);
        }

        /// <summary>
        /// The named mesh selected from its row in the explorer (the space's group, its Surfaces list), the explorer
        /// closed again; the selection applies the licence's mods: Basic again.
        /// </summary>
        public static MelveNexContentBase Select(MelveNexSpace space, string mesh)
        {
            MelveNexContentBase content = space.Contents.StaticMeshes.Single(m => m.Name == mesh);
            Lines("click qb-button-explorer", "click expansion-panel-top", "click Surfaces", "click " + mesh);
            Until(() => GlobalSelector.SelectedContent == content && !GlobalSelector.SelectionIsDirty, "the mesh selected");
            Lines("click qb-button-explorer");
            AppConfig.Mods[0] = BasicWithoutLiveSession;
            return content;
        }

        /// <summary>
        /// Clicks, as the pointer on it, the displayed control inside the element (its button if it holds one): a name
        /// the screen holds more than once, or a control the stand-in's plain layout puts under another element.
        /// </summary>
        public static void ClickIn(string name, string inner) => ClickIn(MelveNex.Player.Screen.Find(name), inner);

        public static void ClickIn(VisualElement outer, string inner)
        {
            VisualElement element = outer.Q(inner);
            Assert.True(MelveNex.Player.Screen.IsDisplayed(element), $"{inner} in {outer.name} is not displayed");
            OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(element.Q<Button>() ?? element));
            Lines("frames 1");
        }

        /// <summary>Types into the text field inside the named element (a name the screen holds more than once).</summary>
        public static void TypeIn(string name, string inner, string text) => TypeIn(MelveNex.Player.Screen.Find(name), inner, text);

        public static void TypeIn(VisualElement outer, string inner, string text)
        {
            OnTheMainThread(() => Assert.True(UnityEngine.UIElements.StandIn.UIInput.Type(outer.Q(inner), text)));
            Lines("frames 1");
        }

        private static SpaceMetaData Seed()
        {
            SpaceMetaData meta = ApiSession.SeedSpace(withWell: false);
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, async () =>
            {
                meta.Addresses.DataAddresses.Add("static_mesh/slab");
                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(meta);
                var slab = new WelveNixMesh(new[] { new Vector3(0, -1, 0), new Vector3(4, -1, 0), new Vector3(0, -1, 3) }, new[] { 0, 1, 2 });
                await WelveNixClientInterface.PushWelveNixUnstructFilesToBlob(new WelveNixUnstructRawData(new WelveNixMeshHeader(), slab),
                    "static_mesh/slab", new UploadLEParams(meta.SpaceId) { FileName = "static_mesh/slab", OwnerId = SignedUserData.UserId });
                // The rock as an earlier session left it: its state stored under its id.
                string rock = new DataHasher(meta.SpaceId, "rock", "0").Id;
                await WelveNixClientInterface.Push(JsonConvert.DeserializeObject<StaticMeshState>(
                    $"{{\"id\":\"{rock}\",\"content_id\":\"{rock}\",\"project\":\"{meta.SpaceId}\",\"name\":\"rock\",\"version_id\":-1,\"color\":[0.5,0.5,0.5,1]}}"));
                await UserAPI.TempNewSpace();
                UserAPI.TempNewSpaceMetaData.AvailableProjectItem.Name = OtherSpaceName;
                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(UserAPI.TempNewSpaceMetaData);
            });
            return meta;
        }
    }
}
