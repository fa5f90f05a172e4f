using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using UnityEngine.UIElements;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SpacesJobs
{
    /// <summary>Alice's spaces list on screen, spaces seeded as an earlier session left them, a row picked as the user does.</summary>
    internal static class SpacesInput
    {
        public const string Bob = "bob@melvenex.test";

        /// <summary>The spaces seeded by the running test (and the spaces its job made), deleted after it: alice's list stays short.</summary>
        public static readonly List<SpaceMetaData> Seeded = new List<SpaceMetaData>();

        /// <summary>
        /// Alice's spaces list opened as the user opens it (the quick-bar button, closing it first when open): synced with
        /// the server and the selection put back on its row, until the given spaces are listed.
        /// </summary>
        public static void ListSpaces(params SpaceMetaData[] spaces)
        {
            if (Displayed("projects-list")) Lines("click qb-button-projects");
            Lines("click qb-button-projects");
            Until(() => spaces.All(s => AvailableProjects.SpaceIsAvailable(s.SpaceId)) && Rows().SequenceEqual(AvailableProjects.List.Select(p => p.Name)), "the spaces listed");
            Lines("frames 5");
        }

        /// <summary>The names the rows of the spaces list show.</summary>
        public static string[] Rows() =>
            MelveNex.Player.Screen.Find("projects-list").Query<Label>("label-1").ToList().Select(l => l.text).ToArray();

        /// <summary>
        /// A space of alice's named name + a tag of this run, listed first (as TempNewSpace lists it), with the given
        /// permissions; creating it needs Basic mods, set for this call only.
        /// </summary>
        public static SpaceMetaData Seed(string name, params SpacePermissionsClass[] permissions)
        {
            SpaceMetaData meta = null;
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, async () =>
            {
                await ApiSession.SyncSpacesList();
                await UserAPI.TempNewSpace();
                meta = UserAPI.TempNewSpaceMetaData;
                meta.AvailableProjectItem.Name = name + " " + Guid.NewGuid().ToString("N")[..6];
                foreach (var permission in permissions) meta.AvailableProjectItem.AddPermission(permission);
                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(meta);
                Seeded.Add(meta);
                foreach (var permission in permissions) await WelveNixClientInterface.PatchUserWithSpace(permission.SharedWith, meta.AvailableProjectItem);
            });
            return meta;
        }

        /// <summary>Deletes the seeded spaces as the owner does (UserAPI.DeleteProjectOnServer), with Basic mods for this call.</summary>
        public static void DeleteSeeded()
        {
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, async () =>
            {
                foreach (SpaceMetaData space in Seeded) await UserAPI.DeleteProjectOnServer(space);
            });
            Seeded.Clear();
        }

        /// <summary>Clicks the space's row in the spaces list (opened first when closed; among rows of the same name, the one at its place) until it is selected.</summary>
        public static void Select(SpaceMetaData space)
        {
            if (!Displayed("projects-list")) ListSpaces(space);
            int place = AvailableProjects.List.Where(p => p.Name == space.RemoteName).ToList().FindIndex(p => p.SpaceId == space.SpaceId);
            var row = MelveNex.Player.Screen.Find("projects-list").Query<TextElement>().Where(t => t.text == space.RemoteName).AtIndex(place);
            OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(row));
            Until(() => GlobalSelector.SelectedSpaceMeta?.SpaceId == space.SpaceId, "the space selected: " + space.RemoteName);
            Lines("frames 5"); // the selection's scene steps run a frame each
        }

        /// <summary>The space as the server lists it for alice.</summary>
        public static AvailableProjectItem Listed(string spaceId) =>
            ApiSession.Run(WelveNixClientInterface.GetAvailableProjects).FirstOrDefault(p => p.SpaceId == spaceId);

        /// <summary>The signed-in user's own state as Cosmos holds it (their open spaces, their picture).</summary>
        public static SpaceState SavedUserState() =>
            ApiSession.Run(() => WelveNixClientInterface.ReadContentState<SpaceState>(SignedUserData.UserSpaceID, SignedUserData.UserSpaceID));

        /// <summary>The space's meta as the server holds it.</summary>
        public static SpaceMetaData ServerMeta(string spaceId) => ApiSession.Run(() => WelveNixClientInterface.GetProjectMetaData(spaceId));
    }
}
