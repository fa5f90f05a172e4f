using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.State;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using Newtonsoft.Json.Linq;
using UnityEngine.UIElements;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SyncJobs
{
    /// <summary>
    /// Jobs C.26-C.30, D.32, D.33 and H.48 typed at the running program in alice's space with two meshes: each edit's
    /// result read back from Cosmos through the program's own reads.
    /// </summary>
    public class SyncJobsTests
    {
        private static T Stored<T>(Func<Task<T>> read) => ApiSession.Run(read);

        /// <summary>Lets frames run (a sync every 5 s of frame time) until what Cosmos holds answers the condition.</summary>
        private static void InCosmos(Func<bool> stored, string what) => Until(() =>
        {
            Line("frames 30");
            return stored();
        }, what, 60);

        private static StaticMeshState StoredState(MelveNexContentBase mesh) =>
            Stored(() => WelveNixClientInterface.ReadContentState<StaticMeshState>(mesh.MelveNexContentId, mesh.SpaceId));

        [Fact]
        public void AnExaggerationAlicePushesIsAppliedWhereItIsPulled() => SyncSpace.InTheOpenedSpace(space =>
        {
            SpaceUpdatesManager updates = space.SpaceUpdatesManager;
            // Bob's program has the space open too: his updates as his load read them.
            var bob = new SpaceUpdatesManager(updates.SpaceId, updates.OwnerId, space);
            ApiSession.Run(async () =>
            {
                bob.RemoteUpdatesCount = await ServerActions.FetchedRemoteUpdatesCounter(bob);
                await ServerActions.QueryAllUpdatesFromSpace(bob);
            });
            int count = bob.RemoteUpdatesCount;
            float before = space.SpaceState.VerticalExaggeration;
            SyncSpace.ClickIn("vertical-exaggeration", "slider");
            float edited = space.SpaceState.VerticalExaggeration;
            Assert.NotEqual(before, edited);
            InCosmos(() => Stored(() => WelveNixClientInterface.ReadContentState<SpaceState>(space.MelveNexContentId, space.SpaceId))?.VerticalExaggeration == edited
                           && Stored(() => WelveNixClientInterface.ReadSpaceUpdatesMeta(updates.SpaceId, updates.OwnerId))?.RemoteUpdatesCount == count + 1,
                "the exaggeration and its update in Cosmos");

            // Bob's space still shows the value before the edit, until his sync pulls the update.
            JObject stale = JObject.FromObject(space.SpaceState);
            stale["vertical_exaggeration"] = before;
            OnTheMainThread(() => space.SetState(stale.ToObject<SpaceState>()));
            Assert.Equal(before, space.SpaceState.VerticalExaggeration);
            ApiSession.Run(() => ServerActions.LookForUpdatesAndPull(bob));
            Assert.Equal(edited, space.SpaceState.VerticalExaggeration);
        });

        [Fact]
        public void AnotherSpacesRowSelectedLoadsNothingIntoTheOpenedSpace() => SyncSpace.InTheOpenedSpace(space =>
        {
            var addresses = space.MetaData.Addresses.DataAddresses.ToList();
            // Another space of alice's, with data the opened one has not (a well).
            SpaceMetaData other = ApiSession.SeedSpace();
            SpacesJobs.SpacesInput.ListSpaces(other);
            SpacesJobs.SpacesInput.Select(other);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Until(() =>
            {
                Line("frames 30");
                return clock.Elapsed.TotalSeconds > 6;
            }, "cold syncs of the selected row (every 5 s of frame time)");

            Assert.Equal(addresses, space.MetaData.Addresses.DataAddresses);
            SpacesJobs.SpacesInput.Select(space.MetaData); // the opened space's row again, for its unload button (polled every 200 ms)
            Until(() => Displayed("meta-unload-space-button"), "the unload button shown");
        });

        [Fact]
        public void APositionTypedInTheInspectorReachesCosmos() => SyncSpace.InTheOpenedSpace(space =>
        {
            MelveNexContentBase rock = SyncSpace.Select(space, "rock");
            Lines("click transform-top", "frames 30", "type position 7"); // the transform panel opened (a fold of 0.3 s)
            float x = rock.Transform.localPosition.x;
            InCosmos(() => StoredState(rock)?.GameObjectTransformStore?[0] is float stored && Math.Abs(stored - x) < 1e-4, "the typed position in Cosmos");
        });

        [Fact]
        public void HidingAndAppearanceEditsReachCosmos() => SyncSpace.InTheOpenedSpace(space =>
        {
            Assert.Same(space, GlobalSelector.SelectedContent);
            Assert.StartsWith("no element", Show("color-picker-button")); // the mesh inspector's control, not the space's
            MelveNexContentBase rock = SyncSpace.Select(space, "rock");
            SyncSpace.ClickIn("inspector-show-selected-content-toggle", "toggle");
            Assert.False(rock.BaseState.IsActive);
            InCosmos(() => StoredState(rock)?.IsActive == false, "the hidden mesh in Cosmos");

            Lines("click color-picker-button");
            Until(() => Displayed("hexadecimal-input"), "the colour picker opened");
            Lines("frames 10", "type hexadecimal-input FF0000", "frames 3", "click toggle-translucent");
            InCosmos(() => StoredState(rock) is { IsTranslucent: true } stored && stored.ColorStore[..3].SequenceEqual(new[] { 1f, 0f, 0f }),
                "the red, translucent mesh in Cosmos");
        });

        [Fact]
        public void AModifierAcceptedReachesCosmosAndTheList() => SyncSpace.InTheOpenedSpace(space =>
        {
            MelveNexContentBase rock = SyncSpace.Select(space, "rock");
            Lines("click add-modifier", "click capture-modifier-from-transform");
            SyncSpace.TypeIn("add-modifier-window", "position", "5");
            Lines("click accept-changes");
            Until(() => !Displayed("add-modifier-window"), "the modifier window closed");
            Assert.Contains(rock.ContentMeta.GameObjectsModifiers.Concat(rock.ContentMeta.DataModifiers).First().Name, Show("modifiers-list"));
            ContentMeta stored = Stored(() => WelveNixClientInterface.ReadContentMeta(rock.MelveNexContentId, rock.SpaceId));
            Assert.NotEmpty(stored.GameObjectsModifiers.Concat(stored.DataModifiers));
        });

        [Fact]
        public void ATopographysClippingPlaneIsListedAndDeletedFromTheList() => SyncSpace.InTheOpenedSpace(space =>
        {
            SyncSpace.Select(space, "rock");
            Lines("click toggle-is-topography");
            Assert.Contains("Clipping plane: 0", Show("clipping-primitives-list"));
            SyncSpace.ClickIn("clipping-primitives-list", "clipping-primitives-inspector-delete");
            Assert.Empty(space.Contents.ClippingPrimitives);
            Assert.DoesNotContain("Clipping plane", Show("clipping-primitives-list"));
        });

        [Fact]
        public void ANotesTextEditedInASpaceWithAViewBlockReachesCosmos()
        {
            AnnotationNoteBlock note = null;
            // The space as an earlier session left it: a view block and a note in its annotation.
            SyncSpace.InTheOpenedSpace(space =>
            {
                // Each new block is selected, which applies the licence's mods: Basic again before the next click.
                Lines("click annotation-inspector-add-block", "click annotation-inspector-add-view-block");
                AppConfig.Mods[0] = BasicWithoutLiveSession;
                Lines("click annotation-inspector-add-block", "click annotation-inspector-add-note-block");
                AppConfig.Mods[0] = BasicWithoutLiveSession;
                note = space.LinkedAnnotation.Blocks.OfType<AnnotationNoteBlock>().Last();
                InCosmos(() => StoredBlock(note, space) != null && ServerSyncingAppState.StatesToPush.Count == 0, "the note in Cosmos");
            });

            // Opened again, the view block is rebuilt from Cosmos and signals its change with no update.
            SyncSpace.InTheOpenedSpace(space =>
            {
                Until(() => space.LinkedAnnotation?.DictionaryBlocks.GetValueOrDefault(note.MelveNexContentId)?.VisualElement != null, "the note loaded");
                VisualElement noteElement = space.LinkedAnnotation.DictionaryBlocks[note.MelveNexContentId].VisualElement;
                SyncSpace.ClickIn(noteElement, "edit-block");
                SyncSpace.TypeIn(noteElement, "text", "Faulted sandstone");
                SyncSpace.ClickIn(noteElement, "edit-block");
                InCosmos(() => StoredBlock(note, space)?.Text == "Faulted sandstone", "the note's text in Cosmos");
                // Its update names the new text (the last ten letters), not the one before the edit.
                Assert.Contains(space.SpaceUpdatesManager.GetLastUpdatesFromArrays(5), update => update?.Property == "Text" && update.Value == "... sandstone");
            });
        }

        [Fact]
        public void AViewBlocksQrCodeComesBackWhenItsSpaceIsOpenedAgain()
        {
            AnnotationViewBlock view = null;
            // The share button shows to a space administrator: Basic given again when the block's selection applies the
            // licence's mods (as a try gives its mods line again).
            Action basic = () =>
            {
                if (AppConfig.AppliedMods != BasicWithoutLiveSession) MelveNex.Modules.Authorization.FeaturesModsInterface.ApplyMods(BasicWithoutLiveSession);
            };
            UIJobs.TypedInput.Start();
            AppConfig.ModsAppliedEvent += basic;
            try
            {
                SyncSpace.InTheOpenedSpace(space =>
                {
                    Lines("click annotation-inspector-add-block", "click annotation-inspector-add-view-block");
                    view = space.LinkedAnnotation.Blocks.OfType<AnnotationViewBlock>().Last();
                    Until(() => Displayed("share-view-button"), "the share button shown");
                    Assert.False(Displayed("copy-link-button")); // an unshared view shows no link controls
                    Lines("click share-view-button");
                    // The view's link and QR code made, and the link pushed to Cosmos.
                    bool SharedInCosmos() => view.SharingLink.Code != null && ServerSyncingAppState.StatesToPush.Count == 0
                                             && ContentJobs.ContentJobsTests.CosmosItem(view)?.SharingLink.Url == view.SharingLink.Url;
                    InCosmos(SharedInCosmos, "the shared view in Cosmos");

                    // Another view selected, the first view's own refresh (the one refresh button shown) leaves the selected view's name.
                    Lines("click annotation-inspector-add-block", "click annotation-inspector-add-view-block");
                    AnnotationViewBlock selected = space.LinkedAnnotation.Blocks.OfType<AnnotationViewBlock>().Last();
                    string name = selected.Name, url = view.SharingLink.Url;
                    Until(() => GlobalSelector.IsSelected(selected), "the second view selected");
                    Lines("click refresh-link-button");
                    InCosmos(() => view.SharingLink.Url != url && SharedInCosmos() && ContentJobs.ContentJobsTests.CosmosItem(selected) != null,
                        "the refreshed link and both views in Cosmos");
                    Assert.Equal(name, selected.Name);
                    Assert.Equal(name, ContentJobs.ContentJobsTests.CosmosItem(selected).Name);
                });

                // Opened again, the view's QR code is read back from the blob it was written to.
                SyncSpace.InTheOpenedSpace(space =>
                {
                    Until(() => (space.LinkedAnnotation?.DictionaryBlocks.GetValueOrDefault(view.MelveNexContentId) as AnnotationViewBlock)?.SharingLink.Code != null, "the QR code loaded");
                    Assert.DoesNotContain(Logged, text => text.Contains("ResourceNotFoundException"));
                });
            }
            finally
            {
                AppConfig.ModsAppliedEvent -= basic;
            }
        }

        private static AnnotationNoteBlock StoredBlock(AnnotationNoteBlock note, MelveNexSpace space) =>
            Stored(() => WelveNixClientInterface.GeneralQuery<AnnotationNoteBlock>($"SELECT * FROM c WHERE c.id = '{note.WelveNixResourceId}'", space.SpaceId)).SingleOrDefault();
    }
}
