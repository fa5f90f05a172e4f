/*
 * Types commands at the running program, as the signed-in test user, to create, share, duplicate,
 * picture and nest spaces. Each test seeds its own spaces through the server, then lists and
 * selects them. The changing steps run inside WithBasicMods, and Until waits for the program to
 * finish them. Each test then checks both the listed spaces and the server's metadata. Spaces a
 * test creates are added to Seeded, so Dispose removes them as well.
 */
using System;
using System.Linq;
using MelveNex.API.Content.Server;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Tests.API;
using UnityEngine.UIElements;
using WelveNia.InputControls.Buttons;
using Xunit;
using static MelveNex.Tests.SpacesJobs.SpacesInput;
using static MelveNex.Tests.UIJobs.TypedInput;
using Permission = MelveNex.Core.Data.RemoteContent.SpacePermissionsClass;

namespace MelveNex.Tests.SpacesJobs
{
    /// <summary>
    /// Jobs B.14 (create a space), B.15 (roles of a shared space), B.17 (share by e-mail), B.18 (duplicate), B.20 (thumbnail) and B.21
    /// (subspaces, data items), typed at the running program on alice's spaces, with Basic mods set in the test's call.
    /// </summary>
    public class SpaceMetaJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test starts signed in.
        /// </summary>
        public SpaceMetaJobsTests() => SignInAlice();

        /// <summary>
        /// Runs after each test and deletes whatever Seeded holds, including spaces the program
        /// created during the test.
        /// </summary>
        public void Dispose() => DeleteSeeded();

        [Fact]
        public void TheAddButtonCreatesANewSpaceAndLeavesTheSelectedOneAsItWas()
        {
            SpaceMetaData kept = Seed("Kept");
            ListSpaces(kept);
            Select(kept);
            // The new name reuses the second word of the seeded name, so a seeded "Kept x" gives
            // "Created x".
            string name = "Created " + kept.RemoteName.Split(' ')[1];

            WithBasicMods(() =>
            {
                Lines("click add-button");
                // The add button selects a temporary new space before anything is saved; that
                // temporary metadata is cleared once the save finishes.
                Until(() => GlobalSelector.SelectedSpaceMeta != null && GlobalSelector.SelectedSpaceMeta == UserAPI.TempNewSpaceMetaData, "the new space selected");
                Lines("frames 5", "type project-name " + name, "click project-accept-changes");
                Until(() => UserAPI.TempNewSpaceMetaData == null, "the new space saved");
                NothingLogged();
            });

            // The space that was selected when Add was clicked must keep its name.
            Assert.Equal(kept.RemoteName, Listed(kept.SpaceId).Name);
            // Single fails if the name matches no listed space or several.
            AvailableProjectItem created = AvailableProjects.List.Single(p => p.Name == name);
            // Added so that Dispose deletes the created space too.
            Seeded.Add(ServerMeta(created.SpaceId));
            Assert.Equal(name, Seeded.Last().RemoteName);
        }

        [Fact]
        public void SelectingASharedSpaceListsWhoHasAccessAndARevokedRoleIsSaved()
        {
            SpaceMetaData shared = Seed("Shared", new Permission(Bob, Permission.PermissionsEnum.User));
            ListSpaces(shared);
            Select(shared);

            // The shared user appears in the access list as soon as the space is selected.
            Assert.Contains(Bob, Show("users-with-access-list"));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Until polls a stopwatch here, so this is a fixed wait of just over six seconds.
            Until(() => clock.Elapsed.TotalSeconds > 6, "a cold sync of the selected space (every 5 s): the role rows still edit its roles");
            WithBasicMods(() =>
            {
                // Opens the role row, revokes the role and saves the change.
                Lines("click edit-mode-button", "click User", "click Revoke", "click project-accept-changes");
                Until(() => !ControlsState.OnEditMode, "the changes saved");
            });

            Assert.DoesNotContain(Bob, Show("users-with-access-list"));
            // The revoke is checked both in the shown list and in the permissions the server
            // holds.
            Assert.DoesNotContain(ServerMeta(shared.SpaceId).AvailableProjectItem.SpacePermissions, p => p.SharedWith == Bob);
        }

        [Fact]
        public void AnInvalidEmailToShareTheSpaceWithIsRefusedWithAMessage()
        {
            SpaceMetaData space = Seed("Share");
            ListSpaces(space);
            Select(space);

            // The address has no @, so it must be refused with a message in the e-mail field.
            Lines("type share-space-with-email bob-at-melvenex.test", "click accept-sharing-project");
            Assert.Contains("Invalid email address bob-at-melvenex.test", Show("share-space-with-email"));
        }

        [Fact]
        public void AfterADuplicateEachRowSelectsItsOwnSpace()
        {
            SpaceMetaData below = Seed("Below");
            SpaceMetaData original = Seed("Original");
            // With two spaces listed, the copy is added among other rows, whose order the final
            // check compares.
            ListSpaces(below, original);
            Select(original);
            int count = AvailableProjects.List.Count;

            WithBasicMods(() =>
            {
                Lines("click duplicate-space");
                // Waits up to 60 for the list to grow and for the selection to move off the
                // original.
                Until(() => AvailableProjects.List.Count > count && GlobalSelector.SelectedSpaceMeta?.SpaceId != original.SpaceId, "the copy selected", 60);
                Lines("frames 5"); // the selection's scene steps
            });
            // The copy is whatever is selected now; adding it to Seeded lets Dispose delete it.
            Seeded.Add(GlobalSelector.SelectedSpaceMeta);

            // The row texts must match the list's names in order, so each row stands for its own
            // space.
            Assert.Equal(AvailableProjects.List.Select(p => p.Name), Rows());
            // Selecting another row after the duplicate exercises row selection once more.
            Select(below);
        }

        [Fact]
        public void TheThumbnailButtonUploadsAPictureOfASpaceThatHadNone()
        {
            SpaceMetaData space = Seed("Pictured");
            ListSpaces(space);
            Select(space);

            WithBasicMods(() =>
            {
                Lines("click add-space-thumbnail");
                // The thumbnail ID appears locally first; the second wait checks that the server
                // listing caught up.
                Until(() => AvailableProjects.Selected.ThumbnailId != null, "the thumbnail taken");
                Until(() => Listed(space.SpaceId).ThumbnailId == AvailableProjects.Selected.ThumbnailId, "the thumbnail listed on the server");
                NothingLogged();
            });

            string thumbnail = Listed(space.SpaceId).ThumbnailId;
            // Downloading by the listed ID must return an image, which shows the upload stored
            // one.
            Assert.NotNull(ApiSession.Run(() => ServerActionsAPI.DownLoadImageFromBlobIntoTexture(ImageType.SpaceMetaThumbnail, thumbnail, space.SpaceId)));
        }

        [Fact]
        public void ASpaceAddedToTheOpenOneIsListedAsItsSubspaceAndRemovedFromThere()
        {
            SpaceMetaData child = Seed("Child");
            // This space is seeded with data, including the rock mesh checked below, but without a
            // well.
            SpaceMetaData parent = ApiSession.SeedSpace(withWell: false);
            Seeded.Add(parent);
            ListSpaces(child, parent);
            Select(parent);
            Assert.Contains("static_mesh/rock", Show("available-data"));

            WithBasicMods(() =>
            {
                ClickLoadButton();
                // Waits up to 60 for the parent to finish loading before another space is added to
                // it.
                Until(() => LoadedSpaces.IsLoaded(parent) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space loaded", 60);
                Select(child);
                AppConfig.Mods[0] = BasicWithoutLiveSession | WelveNixMods.Dev; // again after the selection; the subspace is a second space loaded
                Lines("click accept-add-space");
                Until(() => LoadedSpaces.IsLoaded(child) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the subspace loaded", 60);
                // Reselecting the parent shows its subspace list.
                Select(parent);
                var subspaces = MelveNex.Player.Screen.Find("spaces-list-project-meta");
                Assert.Contains(child.RemoteName, MelveNex.Player.Screen.Show(subspaces));

                AppConfig.Mods[0] = BasicWithoutLiveSession;
                // These clicks go straight to queried elements on the main thread instead of
                // through typed lines.
                OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(subspaces.Q<Label>("available-data-label")));
                // The row's own button (the stand-in's plain layout puts the list's rows below the screen).
                OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(subspaces.Q<IconButtonWithLabel>("available-data-del").Button));
                // Removing the row unloads the subspace.
                Until(() => !LoadedSpaces.IsLoaded(child), "the subspace removed");
                // Unloading the parent ends with no space loaded.
                ClickUnloadButton();
                Until(() => !LoadedSpaces.AnySpaceIsLoaded, "the space unloaded");
            });

            // The server's metadata for the parent must no longer name the child.
            Assert.DoesNotContain(child.SpaceId, ServerMeta(parent.SpaceId).Addresses.ChildrenSpacesId);
        }
    }
}
