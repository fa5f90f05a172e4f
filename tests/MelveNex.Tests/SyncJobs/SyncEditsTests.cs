using System;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SyncJobs
{
    /// <summary>
    /// Jobs H.48 (an edit of a mesh after another user's edit of it was pulled) and C.28 (the modifiers window opened
    /// again after its close button, a modifier listed again after a reopen), typed at the running program in alice's
    /// space with two meshes.
    /// </summary>
    public class SyncEditsTests
    {
        /// <summary>Lets frames run (a sync every 5 s of frame time) until Cosmos holds the mesh's x under its id.</summary>
        private static void InCosmos(MelveNexContentBase mesh, string what) => Until(() =>
        {
            Line("frames 30");
            StaticMeshState stored = ApiSession.Run(() => WelveNixClientInterface.ReadContentState<StaticMeshState>(mesh.MelveNexContentId, mesh.SpaceId));
            return stored?.GameObjectTransformStore?[0] is float x && Math.Abs(x - mesh.Transform.localPosition.x) < 1e-4;
        }, what, 60);

        [Fact]
        public void AnEditAfterAPulledEditOfTheMeshReachesItsIdInCosmos() => SyncSpace.InTheOpenedSpace(space =>
        {
            MelveNexContentBase rock = SyncSpace.Select(space, "rock");
            // Bob's program has the space open too: his updates as his load read them.
            var bob = new SpaceUpdatesManager(space.SpaceId, space.SpaceUpdatesManager.OwnerId, space);
            ApiSession.Run(async () =>
            {
                bob.RemoteUpdatesCount = await ServerActions.FetchedRemoteUpdatesCounter(bob);
                await ServerActions.QueryAllUpdatesFromSpace(bob);
            });
            Lines("click transform-top", "frames 30", "type position 7");
            InCosmos(rock, "the typed position in Cosmos");

            // His sync pulls the edit; his next edit of the mesh is written under its id, where it is read.
            ApiSession.Run(() => ServerActions.LookForUpdatesAndPull(bob));
            Lines("type position 9");
            InCosmos(rock, "the position typed after the pull in Cosmos");
        });

        [Fact]
        public void TheModifiersWindowOpensAgainAfterItsCloseButton() => SyncSpace.InTheOpenedSpace(space =>
        {
            SyncSpace.Select(space, "rock");
            Lines("click add-modifier");
            SyncSpace.ClickIn("add-modifier-window", "close-panel-button");
            Assert.False(Displayed("add-modifier-window"));
            Lines("click add-modifier");
            Assert.True(Displayed("add-modifier-window"));
        });

        [Fact]
        public void AnAcceptedModifierIsListedAgainAfterTheSpaceIsReopened()
        {
            SyncSpace.InTheOpenedSpace(space =>
            {
                SyncSpace.Select(space, "rock");
                Lines("click add-modifier", "click capture-modifier-from-transform", "click accept-changes");
                Until(() => !Displayed("add-modifier-window"), "the modifier window closed");
            });

            SyncSpace.InTheOpenedSpace(space =>
            {
                MelveNexContentBase rock = SyncSpace.Select(space, "rock");
                Assert.NotEmpty(rock.ContentMeta.GameObjectsModifiers);
                Assert.Contains("Manual", Show("modifiers-list"));
            });
        }
    }
}
