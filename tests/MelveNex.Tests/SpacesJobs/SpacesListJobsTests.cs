using System;
using System.Collections.Generic;
using System.Linq;
using MelveNex.API.Content.Server;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using static MelveNex.Tests.SpacesJobs.SpacesInput;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SpacesJobs
{
    /// <summary>
    /// Alice's spaces list: a list longer than the rows pooled (B.10), cancelling a new space (B.14) and a
    /// thumbnail an earlier session put on the server (B.20), typed at the running program.
    /// </summary>
    public class SpacesListJobsTests : IDisposable
    {
        public SpacesListJobsTests() => SignInAlice();

        public void Dispose() => DeleteSeeded();

        [Fact]
        public void AListOfMoreSpacesThanPooledRowsShowsEachInARowOfItsOwn()
        {
            string tag = Guid.NewGuid().ToString("N")[..6];
            var added = Enumerable.Range(1, 41).Select(i => AvailableProjectItem.AvailableProjectItemForNewSpace($"Row{i}-{tag}")).ToList();
            var before = AvailableProjects.List.ToList();
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, () => UserAPI.PostAvailableProjects(before.Concat(added).ToList()));
            try
            {
                ListSpaces(); // until every listed space has its row
                Assert.Subset(Rows().ToHashSet(), added.Select(p => p.Name).ToHashSet());
            }
            finally
            {
                ApiSession.RunWithMods(WelveNixMods.BasicLicense, () => UserAPI.PostAvailableProjects(before));
            }
        }

        [Fact]
        public void CancellingANewSpaceSelectsAListedSpaceOrNoneAndShowsNoPopUp()
        {
            // As a new account's first action: on an empty list, the cancelled space is not left selected.
            var before = ApiSession.Run(WelveNixClientInterface.GetAvailableProjects);
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, () => UserAPI.PostAvailableProjects(new List<AvailableProjectItem>()));
            try
            {
                ListSpaces();
                Until(() => AvailableProjects.List.Count == 0, "the empty list synced");
                AddAndCancel(() => GlobalSelector.SelectedSpaceMeta == null, "no space selected");
            }
            finally
            {
                ApiSession.RunWithMods(WelveNixMods.BasicLicense, () => UserAPI.PostAvailableProjects(before));
            }

            SpaceMetaData kept = Seed("Kept");
            ListSpaces(kept);
            Select(kept);
            AddAndCancel(() => GlobalSelector.SelectedSpaceMeta != null && AvailableProjects.SpaceIsAvailable(GlobalSelector.SelectedSpaceMeta.SpaceId), "a listed space selected");
        }

        /// <summary>A new space added and cancelled after 6 s, then no pop-up after a cold sync of the selection (every 5 s).</summary>
        private static void AddAndCancel(Func<bool> selected, string what)
        {
            WithBasicMods(() =>
            {
                Lines("click add-button");
                Until(() => GlobalSelector.SelectedSpaceMeta != null && GlobalSelector.SelectedSpaceMeta == UserAPI.TempNewSpaceMetaData, "the new space selected");
                // The name's edit takes the user past a cold sync's interval (5 s), which kept counting through it.
                var editing = System.Diagnostics.Stopwatch.StartNew();
                Until(() => editing.Elapsed.TotalSeconds > 6, "the new space edited past a cold sync's interval");
                Lines("click cancel-edits-button");
                Until(selected, what);
            });
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Until(() => clock.Elapsed.TotalSeconds > 6, "a cold sync of the selected space (every 5 s)");

            Assert.DoesNotContain("Unable to get connection", Show("popup-window-parent"));
        }

        [Fact]
        public void AThumbnailOnTheServerIsShownInTheListAndTheInspector()
        {
            SpaceMetaData space = Seed("Pictured");
            int width = new System.Random().Next(10, 1000);
            // As an earlier session (or another user) left it: the picture uploaded and listed, none here yet.
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, () => ServerActionsAPI.PushSpaceThumbnailToServer(ImageType.SpaceMetaThumbnail,
                new Texture2D(width, 2).EncodeToPNG(), space.AvailableProjectItem));
            ListSpaces(space);

            Until(() => MelveNex.Player.Screen.Find("projects-list").Query<VisualElement>("project-list-thumbnail").AtIndex(AvailableProjects.List.IndexOf(space.AvailableProjectItem))
                .style.backgroundImage.value.texture?.width == width, "the picture shown in the list");
            Select(space);
            Until(() => UIToolkitElements.ProjectThumbnail.style.backgroundImage.value.texture?.width == width, "the picture shown in the inspector");
        }
    }
}
