using System.IO;
using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using MelveNex.UI.UIActions;
using UnityEngine;
using Xunit;
using static MelveNex.Tests.ContentJobs.ContentJobsTests;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Scene
{
    /// <summary>
    /// Jobs C.27 (a space hidden by its explorer eye), D.32 (a block deleted from its menu) and D.35 (image blocks) in
    /// alice's seeded space opened with Basic mods as the content jobs open it (ContentJobsTests.InAnOpenedSpace), what
    /// they leave in Cosmos read back by opening the space again, as a reopen does.
    /// </summary>
    public class SavedContentJobsTests
    {
        /// <summary>The space closed and opened again from what the servers hold, checked, then closed (no space left selected).</summary>
        private static void Reopened(MelveNexSpace space, System.Action<MelveNexSpace> check)
        {
            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            MelveNexSpace reopened = ApiSession.Run(() => UIActionsInterface.LoadSpace(space.MetaData));
            try
            {
                check(reopened);
            }
            finally
            {
                // With the space inspector's remove button, as the user closes it: the selection left with no space.
                ModsAgain();
                Lines("click project-button-remove");
                Until(() => !MelveNexHierarchy.UserSpace.Contents.Spaces.Contains(reopened) && GlobalSelector.LastSelectedSpace == null, "the space closed");
            }
        }

        private static int? StoredBlocks(MelveNexSpace space) => ApiSession.Run(() =>
            WelveNixClientInterface.ReadContentState<SpaceState>(space.MelveNexContentId, space.SpaceId))?.ContentAnnotationMeta?.BlocksAddresses.Count;

        private static AnnotationImageBlock Stored(AnnotationImageBlock block) => ApiSession.Run(() =>
            WelveNixClientInterface.GeneralQuery<AnnotationImageBlock>($"SELECT * FROM c WHERE c.id = '{block.WelveNixResourceId}'", block.SpaceId)).FirstOrDefault();

        private static void AddBlock(MelveNexSpace space, string type)
        {
            int blocks = space.LinkedAnnotation?.Blocks.Count ?? 0;
            JobLines("click annotation-inspector-add-block", $"click annotation-inspector-add-{type}-block");
            Until(() => space.LinkedAnnotation?.Blocks.Count == blocks + 1, $"a {type} block added");
        }

        [Fact]
        public void ABlockDeletedFromItsMenuStaysDeletedAfterAReopen() => InAnOpenedSpace(space =>
        {
            AddBlock(space, "note");
            AddBlock(space, "note");
            var (deleted, kept) = (space.LinkedAnnotation.Blocks.First(), space.LinkedAnnotation.Blocks.Last());
            UntilPushed(() => StoredBlocks(space) == 2, "both blocks in the space's state");

            // The first block's own menu in the inspector's list (deleting the selected block selects the space, which
            // applies the licence's mods before the push).
            ModsAgain();
            SyncJobs.SyncSpace.ClickIn(deleted.VisualElement, "more-options-button");
            JobLines("click Delete");
            Until(() => space.LinkedAnnotation.Blocks.Count == 1, "a block deleted");

            UntilPushed(() => StoredBlocks(space) == 1, "the deletion in the space's state");
            Reopened(space, reopened => Assert.Equal(kept.Address, reopened.LinkedAnnotation.Blocks.Single().Address));
        });

        [Fact]
        public void ASpaceHiddenByItsExplorerEyeStaysHiddenAfterAReopen() => InAnOpenedSpace(space =>
        {
            UnfoldTheExplorer();
            ModsAgain();
            // The space's eye (its group's first) starts unknown: a first click shows the space, the second hides it.
            for (int i = 0; i < 2; i++) ClickIn("explorer-group-top", "visibility-toggle");
            Assert.False(space.GameObject.activeSelf);
            UntilPushed(() => ApiSession.Run(() => WelveNixClientInterface.ReadContentState<SpaceState>(space.MelveNexContentId, space.SpaceId))?.IsActive == false,
                "the hidden space's state in Cosmos");

            Reopened(space, reopened => Assert.False(reopened.GameObject.activeSelf));
        });

        [Fact]
        public void AnUploadedImageBlockComesBackAfterAReopen() => InAnOpenedSpace(space =>
        {
            int width = new System.Random().Next(10, 1000);
            string file = Path.Combine(TestData.Folder, $"saved-image-block-{width}.png");
            File.WriteAllBytes(file, new Texture2D(width, 3).EncodeToPNG());
            AddBlock(space, "image");
            Until(() => Displayed("explorer-field"), "an image block shown");
            var block = space.LinkedAnnotation.Blocks.OfType<AnnotationImageBlock>().Single();
            Assert.Equal(0, block.Order);
            Lines("pick " + file, "click trailing-button");
            Until(() => block.Texture?.width == width, "the picked picture loaded");
            JobLines("click upload-image-block-button");
            UntilPushed(() => Stored(block)?.IsUploaded == true, "the uploaded block in Cosmos");

            Reopened(space, reopened =>
            {
                var image = reopened.LinkedAnnotation.Blocks.OfType<AnnotationImageBlock>().Single();
                Until(() => image.Texture?.width == width, "the picture downloaded again");
                Assert.Equal((block.Name, block.ImagePath), (image.Name, image.ImagePath));
            });
        });
    }
}
