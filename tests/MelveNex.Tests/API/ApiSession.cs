using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Mods;
using MelveNex.API.User;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Modifiers;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Player;
using MelveNex.UI.UIActions;
using MelveNex.AppState;
using MelveNex.Tests.Start;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace MelveNex.Tests.API
{
    /// <summary>
    /// The started program against the stand-in servers, alice signed in through the program's sign-in
    /// (then its login init run, marked signed in and mods applied, as the login's OnLogin does), awaits run on player frames,
    /// and a space of alice's seeded as her earlier session left it: list and space_meta through UserAPI,
    /// a mesh and a well through the upload_le SAS link, the space's content meta and state in Cosmos.
    /// </summary>
    internal static class ApiSession
    {
        public const string SeededSpaceName = "Seeded basin";
        public const string SeededPivotName = "Seeded pivot";
        public const string SeededStateName = "Basin as left";
        public const float SeededExaggeration = 2;

        public static void SignInAlice()
        {
            Assert.True(StandInServers.Running);
            _ = StartedProgram.MelveNexObject;
            // A fresh session signs in online, whatever an earlier test left.
            if (PrimalOfflineModeState.Enabled) Call(OfflineModeAPI.EnterOnlineMode);
            Run(async () =>
            {
                Assert.True(await AuthorizationAPI.ManualLogin("alice@melvenex.test", "alice-test-1", false));
                AuthorizationAPI.OnSuccessfulLoginInit();
                SignedUserData.LoggedIn = true;
                ModsAPI.ApplyMods();
            });
        }

        /// <summary>The call run on the program's frames until it ends (StartedProgram.Run).</summary>
        public static T Run<T>(Func<Task<T>> start) => StartedProgram.Run(start);

        public static void Run(Func<Task> start) => StartedProgram.Run(start);

        /// <summary>The call run on the program's main thread (StartedProgram.Call).</summary>
        public static void Call(Action action) => StartedProgram.Call(action);

        /// <summary>Runs player frames until the condition holds (30 s at most).</summary>
        public static void Until(Func<bool> condition) => Run(async () =>
        {
            while (!condition()) await Task.Yield();
        });

        /// <summary>Runs the call with the given mods applied (for this call only; a licence the stand-ins never grant).</summary>
        public static void RunWithMods(WelveNixMods mods, Func<Task> start)
        {
            WelveNixMods saved = AppConfig.Mods[0];
            AppConfig.Mods[0] = mods;
            try
            {
                Run(start);
            }
            finally
            {
                AppConfig.Mods[0] = saved;
            }
        }

        /// <summary>
        /// The signed-in user's spaces list synced, after a list sync already running (the program's cold sync):
        /// this one would be skipped, and that one can end with the list as the server held it before a space
        /// seeded meanwhile, which the seed's post of the list would then leave out on the server too.
        /// </summary>
        public static async Task SyncSpacesList()
        {
            while (SyncingState.SyncingAvailableSpaces) await Task.Yield();
            await UserAPI.SyncAvailableProjects();
        }

        /// <summary>
        /// A space of alice's with one static mesh ("rock") and one well file ("field"), its meta, content
        /// meta and state stored (the well left out on request: wells are not versioned). Creating a space
        /// needs Basic mods: set for this call only.
        /// </summary>
        public static SpaceMetaData SeedSpace(bool withWell = true) => Run(async () =>
        {
            WelveNixMods saved = AppConfig.Mods[0];
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;
            try
            {
                await SyncSpacesList();
                await UserAPI.TempNewSpace();
                SpaceMetaData meta = UserAPI.TempNewSpaceMetaData;
                meta.AvailableProjectItem.Name = SeededSpaceName;
                meta.Addresses.DataAddresses.AddRange(withWell ? new[] { "static_mesh/rock", "wells/field" } : new[] { "static_mesh/rock" });
                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(meta);

                await Upload(meta.SpaceId, "static_mesh/rock", Mesh(new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 3, 0) }, new[] { 0, 1, 2 }));
                await Upload(meta.SpaceId, "wells/collars/field", Mesh(new[] { new Vector3(1, 0, 1) }, new[] { 0 }));
                await Upload(meta.SpaceId, "wells/cylinders/field", Mesh(new[] { new Vector3(1, 0, 1), new Vector3(1, -1, 1), new Vector3(1, -2, 1) }, new[] { 0, 1, 1, 2 }));

                var contentMeta = new ContentMeta(meta.SpaceId, meta.SpaceId)
                {
                    PivotModifier = new ModifierPivot { Name = SeededPivotName, Type = ModifierType.GameObject }
                };
                await WelveNixClientInterface.Push(contentMeta);
                await WelveNixClientInterface.Push(JsonConvert.DeserializeObject<SpaceState>(
                    $"{{\"id\":\"{meta.SpaceId}\",\"content_id\":\"{meta.SpaceId}\",\"project\":\"{meta.SpaceId}\",\"name\":\"{SeededStateName}\",\"version_id\":0,\"vertical_exaggeration\":{SeededExaggeration}}}"));
                return await UserAPI.GETProjectMetaData(meta.SpaceId);
            }
            finally
            {
                AppConfig.Mods[0] = saved;
            }
        });

        /// <summary>
        /// Alice signed in, the loaded spaces unloaded (one root space at a time), and the seeded space opened
        /// as the load-project button opens it (UIActionsInterface.LoadSpace: loaded, selected, focused).
        /// </summary>
        public static MelveNexSpace OpenSeededSpace(bool withWell = true)
        {
            SignInAlice();
            foreach (MelveNexSpace loaded in MelveNexHierarchy.UserSpace.Contents.Spaces.ToArray())
                Run(() => UIActionsInterface.UnloadSpace(loaded));
            SpaceMetaData meta = SeedSpace(withWell);
            return Run(() => UIActionsInterface.LoadSpace(meta));
        }

        private static WelveNixUnstructRawData Mesh(Vector3[] vertices, int[] cells) =>
            new WelveNixUnstructRawData(new WelveNixMeshHeader(), new WelveNixMesh(vertices, cells));

        private static Task Upload(string spaceId, string path, WelveNixUnstructRawData data) =>
            WelveNixClientInterface.PushWelveNixUnstructFilesToBlob(data, path,
                new UploadLEParams(spaceId) { FileName = path, OwnerId = SignedUserData.UserId });
    }
}
