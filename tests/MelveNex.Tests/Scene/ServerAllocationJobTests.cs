using System.Linq;
using System.Threading;
using MelveNex.Core.GlobalAppState;
using MelveNex.Tests.UIJobs;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Scene
{
    /// <summary>
    /// Job 46 (allocate a dedicated server), typed at the running program: the token exchange and the Multiplay
    /// allocations API are the gateway's stand-ins, at the addresses the servers' state file gives.
    /// </summary>
    public class ServerAllocationJobTests
    {
        [Fact]
        public void TheSpawnServerButtonAllocatesAServerForTheOpenSpaceOnly()
        {
            _ = new SpaceJobsTests(); // alice signed in, her spaces listed, none open
            Lines("click spawn-server-button");
            Thread.Sleep(500);
            Lines("frames 5");
            Assert.DoesNotContain(AllLogged, l => l.Contains("\"allocationId\""));

            Lines("click " + OtherSpaceName);
            Until(() => GlobalSelector.SelectedSpaceMeta?.RemoteName == OtherSpaceName, "the space selected");
            Lines("frames 5");
            WithBasicMods(() =>
            {
                ClickLoadButton();
                Until(() => GlobalSelector.LastSelectedSpace?.SpaceId == GlobalSelector.SelectedSpaceMeta.SpaceId, "the space open");
                Assert.InRange(GlobalSelector.LastSelectedSpace.MetaData.loadingToken.loadingPercentage, 95f, 100f); // its load's progress, with no data files to load
                Lines("click spawn-server-button");
                string spaceId = GlobalSelector.LastSelectedSpace.SpaceId;
                Until(() => AllLogged.Any(l => l.Contains($"{{\"allocationId\":\"{spaceId}\",\"href\":\"/multiplay/v1/allocations/")),
                    "the allocation's result logged");
                ClickUnloadButton();
            });
            NothingLogged();
        }
    }
}
