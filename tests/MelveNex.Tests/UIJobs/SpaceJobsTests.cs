using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using UnityEngine;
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
        private static SpaceMetaData _seeded;

        public SpaceJobsTests()
        {
            SignInAlice();
            _seeded ??= SeedSpaces();
            Lines("click qb-button-projects");
            Until(() => AvailableProjects.List.Any(p => p.SpaceId == _seeded.SpaceId), "alice's spaces listed");
        }

        private static void SelectSeeded()
        {
            Lines("click " + OtherSpaceName);
            Until(() => GlobalSelector.SelectedSpaceMeta?.RemoteName == OtherSpaceName, "the other space selected");
            Lines("frames 5"); // the selection's scene steps run a frame each; a click meanwhile is ignored
            Lines("click " + _seeded.RemoteName);
            Until(() => GlobalSelector.SelectedSpaceMeta?.SpaceId == _seeded.SpaceId, "the seeded space selected");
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
    }
}
