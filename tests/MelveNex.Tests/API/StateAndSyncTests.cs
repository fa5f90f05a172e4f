/*
 * Exercises versioning and content edits against the server through ApiSession, with the Basic
 * licence's mods only around the calls that write. One test commits the root state and syncs, then
 * checks out index -1 and index 0 and sees which state becomes active. The other renames a static
 * mesh and syncs. It polls the server until the new name is there, then compares the space's
 * remote update count before and after.
 */
using MelveNex.API.AppStateChangeCallbacks;
using MelveNex.API.Content.Server;
using MelveNex.Core.Data;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient;
using System.Threading.Tasks;
using Xunit;

namespace MelveNex.Tests.API
{
    /// <summary>Writes to Cosmos need a licence with SpaceContribution: Basic mods for the call only.</summary>
    public class StateAndSyncTests
    {
        [Fact]
        public void ACommittedStateVersionIsCheckedOutFromCosmos()
        {
            var space = ApiSession.OpenSeededSpace(withWell: false);
            BaseState root = space.RootState;
            ApiSession.RunWithMods(WelveNixMods.BasicLicense, async () =>
            {
                StateVersioning.CommitStateVersioning();
                await ServerSyncerComponent.SyncAllNow();
            });
            // The commit adds exactly one versioning entry to the root. Its id is what checking
            // out index 0 must activate.
            long commitId = Assert.Single(root.VersioningDataList).VersionId;

            // Index -1 keeps the uncommitted root active, as the Same check shows.
            ApiSession.Run(() => StateVersioning.CheckoutStateVersioning(-1, space));
            Assert.Same(root, space.ActiveState);
            ApiSession.Run(() => StateVersioning.CheckoutStateVersioning(0, space));

            // Index 0 activates a new state object for the commit rather than the root, and that
            // state still carries the seeded vertical exaggeration.
            Assert.NotSame(root, space.ActiveState);
            Assert.Equal(commitId, space.ActiveState.VersionId);
            Assert.Equal(ApiSession.SeededExaggeration, space.SpaceState.VerticalExaggeration);
        }

        [Fact]
        public void AContentEditReachesCosmosThroughTheSync()
        {
            var space = ApiSession.OpenSeededSpace();
            var rock = space.Contents.StaticMeshes[0];
            var updates = space.SpaceUpdatesManager;
            // The count is read from the server before the edit, so the later check expects
            // exactly one more update, for example 3 before and 4 after.
            int before = ApiSession.Run(() => WelveNixClientInterface.ReadSpaceUpdatesMeta(updates.SpaceId, updates.OwnerId)).RemoteUpdatesCount;

            ApiSession.RunWithMods(WelveNixMods.BasicLicense, async () =>
            {
                rock.BaseState.SetName("boulder");
                await ServerSyncerComponent.SyncAllNow();
                // The sync starts the state's push without waiting for it.
                while ((await WelveNixClientInterface.ReadContentState<StaticMeshState>(rock.MelveNexContentId, space.SpaceId))?.Name != "boulder")
                    await Task.Delay(100);
            });

            Assert.Equal(before + 1, ApiSession.Run(() => WelveNixClientInterface.ReadSpaceUpdatesMeta(updates.SpaceId, updates.OwnerId)).RemoteUpdatesCount);
            // The local manager's count catches up asynchronously, so it is polled rather than
            // read once.
            ApiSession.Until(() => updates.RemoteUpdatesCount == before + 1);
        }
    }
}
