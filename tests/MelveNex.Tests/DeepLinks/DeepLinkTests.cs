using MelveNex.Core.GlobalAppState;
using MelveNex.Tests.UIJobs;
using UnityEngine;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.DeepLinks
{
    /// <summary>
    /// Job K.55 (open a deep link), typed at the running program: alice's copied space link opened as the OS hands a
    /// link to the app. Its own area, run last: the load it runs on the free licence saves alice's workspace state,
    /// which every later sign-in on the free licence refuses and logs.
    /// </summary>
    public class DeepLinkTests
    {
        [Fact]
        public void OpeningACopiedSpaceLinkLoadsThatSpace()
        {
            new SpaceJobsTests(); // alice signed in, her spaces seeded and listed
            GUIUtility.systemCopyBuffer = "";
            SpaceJobsTests.SelectSeeded();
            Lines("click copy-deep-link-button");
            Until(() => GUIUtility.systemCopyBuffer.Length > 0, "the link copied");

            // The link's action selects the space again, which applies the free licence's mods before the load: its
            // states are refused and logged, as in any load on the free licence.
            SpaceJobsTests.InTheLoadedSeededSpace(space => Assert.Same(space, GlobalSelector.SelectedContent),
                "open " + GUIUtility.systemCopyBuffer, nothingLogged: false);
        }
    }
}
