using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Annotations;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using MelveNex.UI.UIActions;
using Xunit;
using static MelveNex.Tests.ContentJobs.ContentJobsTests;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.ContentJobs
{
    /// <summary>
    /// Jobs D.34 (sketching with the pointer in the 3D view), D.32 (the block-link picker of a text) and E.38 (an
    /// imported DXF listed while the space stays open), typed at the running program in alice's seeded space (a mesh
    /// "rock"), with the mods the jobs need set for the test's own call only.
    /// </summary>
    public class SketchAndLinksJobsTests
    {
        /// <summary>The seeded mesh selected from the explorer and a block added to its annotation with the add button's choice.</summary>
        private static T AddedBlock<T>(MelveNexSpace space, string choice) where T : AnnotationBaseBlock
        {
            UnfoldTheExplorer("Surfaces");
            Lines("click rock");
            var rock = space.Contents.StaticMeshes.Single();
            Until(() => GlobalSelector.SelectedContent == rock, "the mesh selected from the explorer");
            JobLines("click annotation-inspector-add-block", $"click annotation-inspector-add-{choice}-block");
            Until(() => rock.LinkedAnnotation?.Blocks.OfType<T>().Any() == true, $"a {choice} block added");
            return rock.LinkedAnnotation.Blocks.OfType<T>().Last();
        }

        [Fact]
        public void AStraightAndAFreehandStrokeComeBackAfterReopeningAndUndoRemovesTheLast() => InAnOpenedSpace(space =>
        {
            var sketch = AddedBlock<AnnotationSketchBlock>(space, "sketch");
            Assert.Equal(UnityEngine.Color.white, sketch.PenColor); // the pen stands out from the default dark theme

            // The new block selected in view mode: a press and release draw nothing; the first click on a pen arms it.
            Until(() => GlobalSelector.IsSelected(sketch), "the new block selected");
            JobLines("stroke 900,460 1000,470", "click pen-mode-freehand-button", "stroke 900,500 920,510 940,520 960,540 980,560 1000,570");
            JobLines("click pen-mode-straightline-button", "stroke 900,480 950,500 1000,520");
            JobLines("stroke 900,530 950,540 1000,550", "click undo-button");
            Until(() => sketch.Polylines.Count == 3 && sketch.Polylines[2].ControlPoints.Count == 0, "the third stroke undone");
            var drawn = sketch.Polylines.Take(2).Select(polyline => polyline.ControlPoints.ToList()).ToList();
            Assert.True(drawn[0].Count > 2);
            Assert.Equal(2, drawn[1].Count);
            // The block (its three strokes) and then the mesh of the points left after the undo.
            UntilPushed(() => CosmosItem(sketch)?.Polylines.Count == 3 && ApiSession.Run(() => WelveNixClientInterface.GetUnstructuredMesh(
                space.SpaceId, sketch.MeshBlobPathWithoutExtension)).Mesh.Vertices.Length == drawn.Sum(points => points.Count), "the two strokes' points pushed");

            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            var reopened = ApiSession.Run(async () => await UIActionsInterface.LoadSpace(await WelveNixClientInterface.GetProjectMetaData(space.SpaceId)));
            var shown = reopened.Contents.StaticMeshes.Single().LinkedAnnotation.Blocks.OfType<AnnotationSketchBlock>().Single().Polylines.Where(polyline => polyline.IsSpawned);
            Assert.Equal(drawn, shown.Select(polyline => polyline.ControlPoints.ToList()));
            NothingLogged();
        });

        [Fact]
        public void TheBlockLinkPickerOffersEachBlockOfTheSpaceAndInsertsThePickedOnesLink() => InAnOpenedSpace(space =>
        {
            var note = AddedBlock<AnnotationNoteBlock>(space, "note");
            foreach (string choice in new[] { "view", "callout", "sketch", "sensor" })
                JobLines("click annotation-inspector-add-block", $"click annotation-inspector-add-{choice}-block");
            var blocks = note.Annotation.Blocks;
            Until(() => blocks.Count == 5, "the view, callout, sketch and sensor blocks added");

            // After a search with no match the picker lists every block again.
            JobLines("click edit-block", "type text @", "type text @zzz", "type text @");
            string offered = Show("hyperlink-popup");
            Assert.All(blocks, block => Assert.Contains(block.Name.ToLower(), offered));
            var sketch = blocks.OfType<AnnotationSketchBlock>().Single();
            JobLines("click " + sketch.Name.ToLower());

            Assert.Contains($"[{sketch.WelveNixResourceId}/{sketch.Name} (AnnotationSketchBlock)]", note.Control.TextFieldNoteContent.value);

            // A letter deleted before the "@" while searching moves it: the search still reads from it.
            JobLines("type text ab", "type text ab@", "type text b@");
            Assert.All(blocks, block => Assert.Contains(block.Name.ToLower(), Show("hyperlink-popup")));
            JobLines("type text b"); // the "@" deleted: the picker closes
            NothingLogged();
        });

        [Fact]
        public void AnImportedDxfIsListedUnderSurfacesWhileTheSpaceStaysOpen() => InAnOpenedSpace(space =>
        {
            Import("dxf", "pyramid.dxf");
            Until(() => space.Contents.StaticMeshes.Any(mesh => mesh.Name == "pyramid"), "the DXF's mesh added to the opened space");

            UnfoldTheExplorer("Surfaces");
            Until(() => Show("Surfaces").Contains("pyramid"), "the DXF's mesh listed under Surfaces");
        });
    }
}
