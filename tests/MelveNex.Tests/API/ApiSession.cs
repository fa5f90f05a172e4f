using System;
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
using MelveNex.Tests.Start;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace MelveNex.Tests.API
{
    /// <summary>
    /// The started program against the stand-in servers, alice signed in through the program's sign-in
    /// (then marked signed in and mods applied, as the login's OnLogin does), awaits run on player frames,
    /// and a space of alice's seeded as her earlier session left it: list and space_meta through UserAPI,
    /// a mesh and a well through the upload_le SAS link, the space's content meta and state in Cosmos.
    /// </summary>
    internal static class ApiSession
    {
        public const string SeededSpaceName = "Seeded basin";
        public const string SeededPivotName = "Seeded pivot";
        public const string SeededStateName = "Basin as left";

        public static void SignInAlice()
        {
            Assert.True(StandInServers.Running);
            _ = StartedProgram.MelveNexObject;
            // A fresh session signs in online, whatever an earlier test left.
            if (PrimalOfflineModeState.Enabled) OfflineModeAPI.EnterOnlineMode();
            Run(async () =>
            {
                Assert.True(await AuthorizationAPI.ManualLogin("alice@melvenex.test", "alice-test-1", false));
                SignedUserData.LoggedIn = true;
                ModsAPI.ApplyMods();
            });
        }

        /// <summary>Runs player frames until the task ends (60 s at most), then returns its result.</summary>
        public static T Run<T>(Func<Task<T>> start)
        {
            PlayerLoop.Install();
            Task<T> task = start();
            for (int i = 0; i < 6000 && !task.IsCompleted; i++)
            {
                Program.RunFrames(1);
                Thread.Sleep(10);
            }

            Assert.True(task.IsCompleted, "the task did not end within 60 s");
            return task.GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> start) => Run(async () =>
        {
            await start();
            return true;
        });

        /// <summary>
        /// A space of alice's with one static mesh ("rock") and one well file ("field"), its meta, content
        /// meta and state stored. Creating a space needs Basic mods: set for this call only.
        /// </summary>
        public static SpaceMetaData SeedSpace() => Run(async () =>
        {
            WelveNixMods saved = AppConfig.Mods[0];
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;
            try
            {
                await UserAPI.SyncAvailableProjects();
                await UserAPI.TempNewSpace();
                SpaceMetaData meta = UserAPI.TempNewSpaceMetaData;
                meta.AvailableProjectItem.Name = SeededSpaceName;
                meta.Addresses.DataAddresses.AddRange(new[] { "static_mesh/rock", "wells/field" });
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
                    $"{{\"id\":\"{meta.SpaceId}\",\"content_id\":\"{meta.SpaceId}\",\"project\":\"{meta.SpaceId}\",\"name\":\"{SeededStateName}\",\"version_id\":0}}"));
                return await UserAPI.GETProjectMetaData(meta.SpaceId);
            }
            finally
            {
                AppConfig.Mods[0] = saved;
            }
        });

        private static WelveNixUnstructRawData Mesh(Vector3[] vertices, int[] cells) =>
            new WelveNixUnstructRawData(new WelveNixMeshHeader(), new WelveNixMesh(vertices, cells));

        private static Task Upload(string spaceId, string path, WelveNixUnstructRawData data) =>
            WelveNixClientInterface.PushWelveNixUnstructFilesToBlob(data, path,
                new UploadLEParams(spaceId) { FileName = path, OwnerId = SignedUserData.UserId });
    }
}
