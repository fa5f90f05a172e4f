using System;
using System.Linq;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.AppState;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.UIJobs
{
    /// <summary>
    /// Jobs B.10/B.11 (browse and select a space) and B.23 (copy a space link), typed at the running program on
    /// alice's seeded spaces.
    /// </summary>
    public class SpaceJobsTests
    {
        internal static SpaceMetaData _seeded;

        public SpaceJobsTests()
        {
            SignInAlice();
            _seeded ??= SeedSpaces();
            Lines("click qb-button-projects");
            Until(() => AvailableProjects.List.Any(p => p.SpaceId == _seeded.SpaceId), "alice's spaces listed");
        }

        internal static void SelectSeeded()
        {
            if (!Displayed("projects-list")) Lines("click qb-button-projects"); // the button toggles the panel an earlier job left open
            // Opening the list syncs it and then selects the remembered space again: a click before that ends is undone by it.
            Until(() => !OtherVolatileState.IsLoading, "the spaces list synced");
            Lines("frames 5", "click " + OtherSpaceName);
            Until(() => GlobalSelector.SelectedSpaceMeta?.RemoteName == OtherSpaceName, "the other space selected");
            Lines("frames 5"); // the selection's scene steps run a frame each; a click meanwhile is ignored
            // Earlier runs on the same servers leave spaces of the same name: the row at the seeded one's place among them.
            int place = AvailableProjects.List.Where(p => p.Name == _seeded.RemoteName).ToList().FindIndex(p => p.SpaceId == _seeded.SpaceId);
            var row = MelveNex.Player.Screen.Find("projects-list").Query<TextElement>().Where(t => t.text == _seeded.RemoteName).AtIndex(place);
            OnTheMainThread(() => UnityEngine.UIElements.StandIn.UIInput.Click(row));
            Until(() => GlobalSelector.SelectedSpaceMeta?.SpaceId == _seeded.SpaceId, "the seeded space selected");
            Lines("frames 5"); // the selection applies the licence's mods after its scene steps
        }

        [Fact]
        public void ClickingARowOfTheProjectsListSelectsThatSpace()
        {
            SelectSeeded();

            Assert.True(Displayed("copy-deep-link-button"));
            Assert.Contains(_seeded.RemoteName, Show("projects-list"));
        }

        [Fact]
        public void TheCopyLinkButtonPutsTheSpacesPublicLinkOnTheClipboard()
        {
            GUIUtility.systemCopyBuffer = "";
            SelectSeeded();

            Lines("click copy-deep-link-button");
            Until(() => GUIUtility.systemCopyBuffer.Length > 0, "the link copied");

            Assert.StartsWith("https://", GUIUtility.systemCopyBuffer);
        }

        /// <summary>
        /// Opens the seeded space with the load button once enabled (or the given line), runs the job in it, and closes it with the unload
        /// button, each waited for the given seconds.
        /// </summary>
        internal static void InTheLoadedSeededSpace(Action<MelveNexSpace> job, string open = null, bool nothingLogged = true,
            double loadSeconds = 20, double unloadSeconds = 20)
        {
            SelectSeeded();
            WithBasicMods(() =>
            {
                if (open == null) ClickLoadButton();
                else Lines(open);
                Until(() => LoadedSpaces.IsLoaded(_seeded) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space loaded", loadSeconds);
                AppConfig.Mods[0] = BasicWithoutLiveSession; // again: the load's selection applied the licence's mods
                MelveNexSpace space = LoadedSpaces.LoadedSpace;
                try
                {
                    job(space);
                }
                finally
                {
                    ClickUnloadButton();
                    // The loaded list drops it first; the selection's reset and the hierarchy's removal follow.
                    Until(() => !LoadedSpaces.AnySpaceIsLoaded && !MelveNexHierarchy.UserSpace.Contents.Spaces.Contains(space), "the space unloaded", unloadSeconds);
                }
            });
            if (nothingLogged) NothingLogged();
        }

        [Fact]
        public void TheLoadButtonOpensTheSelectedSpaceAndTheUnloadButtonClosesIt()
        {
            InTheLoadedSeededSpace(space => Assert.Same(space, GlobalSelector.SelectedContent));

            Assert.False(LoadedSpaces.IsLoaded(_seeded));
            if (Displayed("projects-list")) Lines("click qb-button-projects");
            Until(() => !Displayed("projects-list") && !Displayed("breadcrumb1"), "the spaces list closed and the breadcrumbs emptied");
            // Only the hidden breadcrumb holds its name, once the screen's rows and labels have caught up (a tick behind on a busy machine).
            Until(() => MelveNex.Player.Screen.Find(_seeded.RemoteName) == null, "its name gone from the screen", 5);
        }

        [Fact]
        public void TypingAPositionInTheInspectorMovesTheSelectedSpace() => InTheLoadedSeededSpace(space =>
        {
            Vector3 before = space.Transform.localPosition;
            Lines("click transform-top", "type position 7"); // the Transform panel starts folded, as in Unity
            Assert.NotEqual(before, space.Transform.localPosition);
        });

        [Fact]
        public void TheAddNoteBlockButtonAddsABlockToTheSpacesAnnotation() => InTheLoadedSeededSpace(space =>
        {
            int blocks = space.LinkedAnnotation?.Blocks.Count ?? 0;
            Lines("click annotation-inspector-add-block", "click annotation-inspector-add-note-block");
            Until(() => space.LinkedAnnotation?.Blocks.Count == blocks + 1, "a block added to the space's annotation");
        });
    }
}
