/*
 * Tests that type lines at the running program as a signed-in user would. Most work inside a space
 * of alice's that is seeded, listed, selected and opened through the load button with Basic mods.
 * InAnOpenedSpace wraps each such job so the space is unloaded afterwards even if the job fails.
 * The explorer test works without any space open.
 */
using System;
using System.IO;
using System.Linq;
using MelveNex.API.Content.Server;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GeoReferencing;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Tests.API;
using UnityEngine;
using Xunit;
using static MelveNex.Tests.SpacesJobs.SpacesInput;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.AccountJobs2
{
    /// <summary>
    /// Jobs C.29 (coordinate reference system) and D.35 (image blocks) in a space alice opened with the load button,
    /// and the explorer's local tab, typed at the running program.
    /// </summary>
    public class SpaceInspectorJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from this sign-in, and
        /// Dispose runs after each one, failing or not.
        /// </summary>
        public SpaceInspectorJobsTests() => SignInAlice();

        public void Dispose() => DeleteSeeded();

        /// <summary>A space of alice's opened with the load button, the job run in it with Basic mods (this call only), then unloaded.</summary>
        private static void InAnOpenedSpace(Action<MelveNexSpace> job)
        {
            SpaceMetaData meta = Seed("Opened");
            ListSpaces(meta);
            Select(meta);
            WithBasicMods(() =>
            {
                ClickLoadButton();
                // Waits for this space to count as loaded and for no load to still be running, so
                // the job never starts on a half-loaded space.
                Until(() => LoadedSpaces.IsLoaded(meta) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space loaded", 60);
                MelveNexSpace space = MelveNexHierarchy.LocalSpace(meta.SpaceId);
                try
                {
                    job(space);
                }
                finally
                {
                    // Unloading in finally, then waiting until no space is loaded, keeps a failed
                    // job from leaving its space open for the next test.
                    OnTheMainThread(() => _ = MelveNex.UI.UIActions.UIActionsInterface.UnloadSpace(space));
                    Until(() => !LoadedSpaces.AnySpaceIsLoaded, "the space unloaded");
                }
            });
        }

        [Fact]
        public void TheChosenDatumProjectionHemisphereAndZoneSetTheSpacesCoordinateSystem() => InAnOpenedSpace(space =>
        {
            // The assertion below expects hemisphere 'N' from clicking North and zone 33 from the
            // typed zone field.
            Lines("click datum-dropdown-button", "click WGS84", "click projection-dropdown-button", "click UTM",
                "click hemisphere-dropdown-button", "click North", "type zone-textfield 33");

            CoordinateReferenceSystem set = space.CoordinateSystem;
            Assert.NotNull(set);
            Assert.Equal((CoordinateReferenceSystem.Datum.WGS84, CoordinateReferenceSystem.Projection.UTM, 'N', 33), (set.datum, set.projection, set.Hemisphere, set.Zone));

            Lines("type zone-textfield 99"); // no UTM zone: the system set stays as it was
            Assert.Equal(33, space.CoordinateSystem.Zone);
        });

        [Fact]
        public void APictureBrowsedForInAnImageBlockIsUploadedToTheSpacesBlob() => InAnOpenedSpace(space =>
        {
            // Next(10, 1000) gives a width of 10 to 999, which ties the file and the checks to
            // this run. For example, 437 writes "image-block-437.png" as a 437 by 3 PNG.
            int width = new System.Random().Next(10, 1000);
            string file = Path.Combine(TestData.Folder, $"image-block-{width}.png");
            File.WriteAllBytes(file, new Texture2D(width, 3).EncodeToPNG());

            // Adding the block selects it, which throws in first-commit code (no image case in the inspector's refresh).
            Lines("click annotation-inspector-add-block", "click annotation-inspector-add-image-block");
            Until(() => Displayed("explorer-field"), "an image block shown");
            var block = space.LinkedAnnotation.Blocks.OfType<AnnotationImageBlock>().Single();
            Lines("pick " + file, "click trailing-button");
            // The block's texture reaching the random width shows the picked file, not some
            // earlier picture, was loaded.
            Until(() => block.Texture?.width == width, "the picked picture loaded");
            Lines("click upload-image-block-button");
            Until(() => block.IsUploaded, "the picture uploaded");

            Assert.False(Displayed("explorer-field"));
            // Downloads by the block's image path and space id, so a matching width shows the blob
            // holds this run's picture.
            Texture2D uploaded = ApiSession.Run(() => ServerActionsAPI.DownLoadImageFromBlobIntoTexture(ImageType.View, block.ImagePath, block.SpaceId));
            Assert.Equal(width, uploaded.width);
        });

        [Fact]
        public void TheExplorersLocalTabShowsItsElementsAndTheSpacesTabHidesThem()
        {
            // No space is opened here, only the constructor's sign-in.
            Lines("click qb-button-explorer");
            Assert.True(Displayed("local-data-elements"));
            Lines("click qb-button-projects");
            Assert.False(Displayed("local-data-elements"));
            // Also checks that no logged text refers to the element by that name.
            Assert.DoesNotContain(AllLogged, text => text.Contains("named local-data-elements"));
        }
    }
}
