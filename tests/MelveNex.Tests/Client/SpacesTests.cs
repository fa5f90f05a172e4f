/*
 * Checks the signed-in user's available-spaces list against the server. A posted order comes back
 * unchanged on sync, and creating a space fills the list, the space meta and a blob container.
 * Without write mods nothing is posted. Each test writes AppConfig.Mods[0] for the licence it
 * needs. The constructor saves that slot after sign-in, and Dispose puts it back and drops any
 * temporary new space.
 */
using System;
using System.Linq;
using System.Net;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using Xunit;

namespace MelveNex.Tests.Client
{
    /// <summary>
    /// Jobs B.10 (list the available spaces) and B.14 (create a space), signed in as a held account.
    /// Creating needs Basic mods, which no sign-in grants: the test sets them itself and restores them.
    /// </summary>
    public sealed class SpacesTests : IDisposable
    {
        private readonly WelveNixMods _savedMods;

        public SpacesTests()
        {
            Session.SignInAlice();
            // Saved after sign-in so that Dispose restores the value the sign-in left, whatever a
            // test writes.
            _savedMods = AppConfig.Mods[0];
        }

        public void Dispose()
        {
            AppConfig.Mods[0] = _savedMods;
            UserAPI.RemoveTempNewSpaceFromAvailableList();
        }

        [Fact]
        public void TheAvailableSpacesAreTheServersListInItsOrder()
        {
            AppConfig.Mods[0] = WelveNixMods.FreeLicense;
            // Both items are built only locally; they reach the server through the post below.
            var first = AvailableProjectItem.AvailableProjectItemForNewSpace("First");
            var second = AvailableProjectItem.AvailableProjectItemForNewSpace("Second");
            Session.Await(() => UserAPI.SyncAvailableProjects());
            // A copy of the user's list as synced, kept to post back at the end.
            var saved = AvailableProjects.List.ToList();
            // Posted second then first, the reverse of both creation and alphabetical name order,
            // so a list the client re-sorted would fail the order check.
            Session.Await(() => UserAPI.PostAvailableProjects(new() { second, first }));
            // Clearing the local list makes the next sync the only source of what is asserted.
            AvailableProjects.List.Clear();

            Session.Await(() => UserAPI.SyncAvailableProjects());

            Assert.Equal(new[] { second.SpaceId, first.SpaceId }, AvailableProjects.List.Select(i => i.SpaceId));
            Assert.Equal("Second", AvailableProjects.List[0].Name);
            // Alice's list as it was: the two have no space meta, which later sessions would fail to read.
            Session.Await(() => UserAPI.PostAvailableProjects(saved));
        }

        [Fact]
        public void ANewSpaceReachesTheListTheMetaAndTheBlobStore()
        {
            AppConfig.Mods[0] = WelveNixMods.BasicLicense;
            Session.Await(() => UserAPI.SyncAvailableProjects());
            // Creates the temporary new space's meta, which the next line reads.
            Session.Await(() => UserAPI.TempNewSpace());
            SpaceMetaData meta = UserAPI.TempNewSpaceMetaData;

            Session.Await(() => UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(meta));

            // A successful push clears the temporary meta.
            Assert.Null(UserAPI.TempNewSpaceMetaData);
            var listed = Session.Await(() => WelveNixClientInterface.GetAvailableProjects());
            // The new space comes first in the server's list, owned by the signed-in user.
            Assert.Equal(meta.SpaceId, listed[0].SpaceId);
            Assert.Equal(Session.Alice, listed[0].CurrentOwnerEmail);
            Assert.Equal(meta.SpaceId, Session.Await(() => WelveNixClientInterface.GetProjectMetaData(meta.SpaceId)).SpaceId);
            // Creating the space's blob container again with Azure Blob Storage's create-container
            // call answers 409 Conflict, which shows the push already created it.
            var again = Session.Await(() => NetworkData.Client.PutAsync($"container/{meta.SpaceId}?restype=container", null));
            Assert.Equal(HttpStatusCode.Conflict, again.StatusCode);
        }

        [Fact]
        public void WithoutTheRightToWriteUserDataNothingIsPosted()
        {
            // Undefined grants no mods, so the push below must throw.
            AppConfig.Mods[0] = WelveNixMods.Undefined;
            var before = Session.Await(() => WelveNixClientInterface.GetAvailableProjects());
            Session.Await(() => UserAPI.TempNewSpace());

            Assert.ThrowsAny<Exception>(() => Session.Await(() =>
                UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(UserAPI.TempNewSpaceMetaData)));

            // The failed push leaves the temporary meta in place, and the server list keeps its
            // length.
            Assert.NotNull(UserAPI.TempNewSpaceMetaData);
            Assert.Equal(before.Count, Session.Await(() => WelveNixClientInterface.GetAvailableProjects()).Count);
        }
    }
}
