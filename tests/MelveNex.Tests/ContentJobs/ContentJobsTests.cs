using System;
using System.IO;
using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Authorization;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Tests.API;
using MelveNex.UI.UIActions;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.ContentJobs
{
    /// <summary>
    /// Jobs D.31 (clip and sensor blocks), E.36-39 (the import wizard, OBJ, DXF and OMF files, a 3D object), F.40 (tablet anchor)
    /// and F.42 (geomodelling), typed at the running program in alice's seeded space (a mesh "rock"), with the
    /// Basic or Super mods the jobs need set for the test's own call only.
    /// </summary>
    public class ContentJobsTests
    {
        private static readonly string Data = Path.Combine(TestData.RepositoryRoot, "tests", "MelveNex.Tests", "ContentJobs", "Data");

        private const WelveNixMods SuperWithoutLiveSession = WelveNixMods.SuperLicense & ~WelveNixMods.LiveSession;

        private static WelveNixMods _mods;

        /// <summary>
        /// The seeded space opened as the load button opens it, with these mods (this call only) applied from its load on
        /// and again before each of the job's clicks (JobLines), as a try's "mods" line: selections apply the licence's.
        /// </summary>
        internal static void InAnOpenedSpace(Action<MelveNexSpace> job, WelveNixMods mods = BasicWithoutLiveSession)
        {
            SignInAlice();
            Until(() => !LoadedSpaces.CurrentlyLoadingAnySpace, "an earlier job's load ended", 60);
            foreach (MelveNexSpace loaded in MelveNexHierarchy.UserSpace.Contents.Spaces.ToArray())
                ApiSession.Run(() => UIActionsInterface.UnloadSpace(loaded));
            var meta = ApiSession.SeedSpace(withWell: false);
            Logged.Clear();
            WelveNixMods saved = AppConfig.Mods[0];
            _mods = mods;
            try
            {
                ModsAgain();
                job(ApiSession.Run(() => UIActionsInterface.LoadSpace(meta)));
            }
            finally
            {
                AppConfig.Mods[0] = saved;
                OnTheMainThread(() => MelveNex.API.App.Routines.Mods.ModsAPI.ApplyMods());
            }
        }

        internal static void ModsAgain() => OnTheMainThread(() => FeaturesModsInterface.ApplyMods(_mods));

        /// <summary>The job's typed lines, the test's mods applied right before them.</summary>
        internal static void JobLines(params string[] lines)
        {
            ModsAgain();
            Lines(lines);
        }

        /// <summary>The explorer's group of the opened space and its lists unfolded, as the user clicks them open.</summary>
        internal static void UnfoldTheExplorer(params string[] lists)
        {
            Lines("click explorer-tab-button", "frames 3", "click explorer-group-top", "frames 3");
            foreach (string list in lists) ClickIn(list, "explorer-group-top");
        }

        /// <summary>Waits for what the background sync pushes, the test's mods held meanwhile (as a licence holding them would).</summary>
        internal static void UntilPushed(Func<bool> condition, string what) => Until(() =>
        {
            ModsAgain();
            return condition();
        }, what);

        internal static T CosmosItem<T>(T block) where T : AnnotationBaseBlock => ApiSession.Run(() =>
            WelveNixClientInterface.GeneralQuery<T>($"SELECT * FROM c WHERE c.id = '{block.WelveNixResourceId}'", block.SpaceId)).FirstOrDefault();

        [Fact]
        public void ClipAndSensorBlocksAreShownMovedDeletedAndSavedToCosmos() => InAnOpenedSpace(space =>
        {
            UnfoldTheExplorer("Surfaces", "Objects");
            Lines("click rock");
            var rock = space.Contents.StaticMeshes.Single();
            Until(() => GlobalSelector.SelectedContent == rock, "the mesh selected from the explorer");

            JobLines("click annotation-inspector-add-block", "click annotation-inspector-add-sensor-block");
            Until(() => rock.LinkedAnnotation?.Blocks.Count == 1, "a sensor block added");
            JobLines("click annotation-inspector-add-block", "click annotation-inspector-add-clipping-block");
            Until(() => rock.LinkedAnnotation.Blocks.Count == 2, "a clip block added");
            var sensor = (AnnotationSensorBlock)rock.LinkedAnnotation.Blocks.First();
            var clip = (AnnotationClipBlock)rock.LinkedAnnotation.Blocks.Last();
            Assert.NotNull(clip.GameObject);
            Until(() => Show("annotation-inspector-blocks-new").Contains("SensorBlockControl")
                        && Show("annotation-inspector-blocks-new").Contains("ClipBlockControl"), "both blocks shown in the inspector");

            JobLines("click clip-block-enable");
            Assert.False(clip.IsEnabled);
            UntilPushed(() => CosmosItem(clip)?.IsEnabled == false && CosmosItem(sensor) != null, "both blocks in Cosmos, the clip switched off");

            // The selected block's menu (the clip's, added last): moved up above the sensor, then deleted.
            ModsAgain();
            ClickIn("selected-block-simple-panel", "more-options-button");
            Lines("click MoveUp");
            Until(() => clip.Order == 0 && sensor.Order == 1, "the clip moved above the sensor");
            ModsAgain();
            ClickIn("selected-block-simple-panel", "more-options-button");
            Lines("click Delete");
            Until(() => rock.LinkedAnnotation.Blocks.Count == 1, "the clip deleted");
            Assert.Same(sensor, rock.LinkedAnnotation.Blocks.Single());

            // After the delete the orders are the places again: a new block's MoveUp gives one order each.
            JobLines("click annotation-inspector-add-block", "click annotation-inspector-add-note-block");
            Until(() => rock.LinkedAnnotation.Blocks.Count == 2 && GlobalSelector.IsSelected(rock.LinkedAnnotation.Blocks.Last()), "a note block added");
            var note = rock.LinkedAnnotation.Blocks.Last();
            ModsAgain();
            ClickIn("selected-block-simple-panel", "more-options-button");
            Lines("click MoveUp");
            UntilPushed(() => (note.Order, sensor.Order, CosmosItem(note)?.Order, CosmosItem(sensor)?.Order) == (0, 1, 0, 1), "the note moved above the sensor, saved");
            Assert.DoesNotContain(Logged, text => text.Contains("Unexpected annotation block type") || text.Contains("Failed to add block"));
        });

        [Fact]
        public void TheExplorersImportButtonOpensTheImportWizard()
        {
            SignInAlice();
            Lines("click explorer-tab-button", "click open-data-importer");
            Until(() => Displayed("data-wizard"), "the import wizard open");

            Assert.Contains("Surfaces", Show("data-wizard"));
            Lines("click open-data-importer");
            Until(() => !Displayed("data-wizard"), "the import wizard closed by the same button");
        }

        /// <summary>The wizard's page for one format, its path typed into the path row, and its load button clicked.</summary>
        internal static void Import(string format, string file)
        {
            Lines("click explorer-tab-button");
            if (!Displayed("data-wizard")) Lines("click open-data-importer");
            Lines("click data-surface-tab-button");
            Until(() => MelveNex.Player.Screen.Find($"import-{format}-button") != null, "the wizard's Surfaces page shown");
            Lines($"click import-{format}-button", $"click {format}-path-expand-down", $"type {format}-path-expand-down {Path.Combine(Data, file)}");
            Until(() => Show($"{format}-surface-data-name").Contains(file), "the data name taken from the file");
            JobLines("click data-importer-load-button");
        }

        [Fact]
        public void AnImportedObjIsShownAgainAfterTheSpaceIsReopened() => InAnOpenedSpace(space =>
        {
            Import("obj", "tetra.obj");
            Until(() => space.MetaData.ScanDataAddresses.Any(a => a.EndsWith("tetra")) && space.Contents.StaticMeshes.Count == 2,
                "the OBJ spawned and its address in the space meta");
            Until(() => ApiSession.Run(() => WelveNixClientInterface.GetMeshesFromMultipleFiles(space.MetaData, "scan_mesh/")).Count == 1,
                "the OBJ uploaded");

            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            var reopened = ApiSession.Run(() => UIActionsInterface.LoadSpace(space.MetaData));

            Assert.Contains(reopened.Contents.StaticMeshes, mesh => mesh.Name.EndsWith("tetra"));
            UnfoldTheExplorer("Surfaces", "Objects");
            Assert.Contains("tetra", Show("explorer-list"));
            string Fold() => Show("Surfaces").Split('\n').First(line => line.Contains("expansion-panel-toggle:"));
            string fold = Fold(), groupEye = Show("Surfaces visibility-toggle");
            JobLines("click Surfaces visibility-toggle");
            Assert.NotEqual(groupEye, Show("Surfaces visibility-toggle"));
            Assert.Equal(fold, Fold()); // the eye leaves its row as it was

            // A mesh row's eye (a row nested in the Surfaces row) hides the mesh and shows it again, each saved.
            var tetra = reopened.Contents.StaticMeshes.Single(mesh => mesh.Name.EndsWith("tetra"));
            foreach (bool shown in new[] { !tetra.BaseState.IsActive, tetra.BaseState.IsActive })
            {
                JobLines($"click {tetra.Name} visibility-toggle");
                Assert.Equal(shown, tetra.BaseState.IsActive);
                UntilPushed(() => ApiSession.Run(() => WelveNixClientInterface.ReadContentState<StaticMeshState>(tetra.MelveNexContentId, tetra.SpaceId))?.IsActive == shown,
                    "the mesh's visibility in Cosmos");
            }
            Assert.NotSame(tetra, GlobalSelector.SelectedContent);
            Assert.Equal(fold, Fold());
            Assert.DoesNotContain(AllLogged, text => text.Contains("slaveResources") || text.Contains("No scan_mesh/ meshes found"));
        });

        /// <summary>
        /// A DXF (four 3DFACEs and a polyface base) and an OMF v1 file (one surface element, its geometry at z + 1) are
        /// turned by the import service into meshes that the opened space picks up, and that a reopening of the space
        /// from the server's space meta shows again.
        /// </summary>
        [Fact]
        public void ImportedDxfAndOmfFilesAreShownAgainAfterTheSpaceIsReopened() => InAnOpenedSpace(space =>
        {
            Import("dxf", "pyramid.dxf");
            Until(() => space.Contents.StaticMeshes.Any(mesh => mesh.Name == "pyramid"), "the DXF's mesh added to the opened space");
            Import("omf", "ridge.omf");
            Until(() => space.Contents.StaticMeshes.Any(mesh => mesh.Name == "ridge"), "the OMF's mesh added to the opened space");

            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            var reopened = ApiSession.Run(async () => await UIActionsInterface.LoadSpace(await WelveNixClientInterface.GetProjectMetaData(space.SpaceId)));

            var pyramid = reopened.Contents.StaticMeshes.Single(mesh => mesh.Name == "pyramid").FullWelveNixMesh;
            var ridge = reopened.Contents.StaticMeshes.Single(mesh => mesh.Name == "ridge").FullWelveNixMesh;
            Assert.Equal(6, pyramid.Cells.Length / 3);
            Assert.Contains(new UnityEngine.Vector3(1, 1, 1.5f), pyramid.Vertices);
            Assert.Equal(2, ridge.Cells.Length / 3);
            Assert.Contains(new UnityEngine.Vector3(2, 1, 1.5f), ridge.Vertices);
            UnfoldTheExplorer("Surfaces");
            Assert.Contains("pyramid", Show("Surfaces"));
            Assert.Contains("ridge", Show("Surfaces"));
        });

        [Fact]
        public void TheTabletAnchorIsPlacedOnTheSpace() => InAnOpenedSpace(space =>
        {
            JobLines("click spawn-tablet-anchor");

            var anchor = space.Contents.Dictionary.Values.OfType<MelveNexProbe>().Single();
            Assert.Same(space, anchor.ProbedContent);
            Assert.True(anchor.ChildrenGameObjects.mobileAvatar.activeSelf);
            Assert.False(anchor.ChildrenGameObjects.innerSphere.activeSelf);
            Lines("click delete-virtual-tablet");
            Assert.Empty(space.Contents.Dictionary.Values.OfType<MelveNexProbe>());
            NothingLogged();
        });

        [Fact]
        public void ASphereDraggedIntoTheSpaceIsListedSavedAndShownAgainAfterReopening() => InAnOpenedSpace(space =>
        {
            JobLines("click add-3d-object", "drag objects-3d-sphere view");

            var sphere = space.Contents.Dictionary.Values.OfType<MelveNexObject3D>().Single();
            UnfoldTheExplorer("Objects");
            // The row shows at most the name's first 20 characters.
            Until(() => Show("Objects").Contains(sphere.Name[..Math.Min(20, sphere.Name.Length)]), "the sphere's row under Objects");
            UntilPushed(() => ApiSession.Run(() => WelveNixClientInterface.GetProjectMetaData(space.SpaceId)).Addresses.DataAddresses.Contains("object_3d/" + sphere.WelveNixResourceId),
                "the sphere in the space's meta");
            UnityEngine.Vector3 dropped = sphere.Transform.localPosition;
            UntilPushed(() => ApiSession.Run(() => WelveNixClientInterface.ReadContentState<Object3DState>(sphere.MelveNexContentId, space.SpaceId))?.GameObjectTransformStore?.Take(3).SequenceEqual(new[] { dropped.x, dropped.y, dropped.z }) == true,
                "the sphere's state in Cosmos, where it was dropped");

            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            MelveNexSpace again = ApiSession.Run(() => UIActionsInterface.LoadSpace(space.MetaData));
            var reopened = again.Contents.Dictionary.Values.OfType<MelveNexObject3D>().Single();
            Assert.Equal((sphere.Name, dropped), (reopened.Name, reopened.Transform.localPosition));

            // The reopened sphere selected and another dropped: the reopened one's state is pushed again, to its own document.
            UnfoldTheExplorer("Objects");
            Lines("click " + (reopened.Name.Length > 20 ? reopened.Name[..20] + "..." : reopened.Name)); // the row's text (DynamicLists cuts it)
            Until(() => GlobalSelector.SelectedContent == reopened, "the reopened sphere selected from the explorer");
            JobLines("click go-to-object-button", "click add-3d-object", "drag objects-3d-sphere view");
            var another = again.Contents.Dictionary.Values.OfType<MelveNexObject3D>().Single(o => o != reopened);
            UnityEngine.Vector3 droppedAgain = another.Transform.localPosition;
            UntilPushed(() => ApiSession.Run(() => WelveNixClientInterface.ReadContentState<Object3DState>(another.MelveNexContentId, again.SpaceId))?.GameObjectTransformStore?.Take(3).SequenceEqual(new[] { droppedAgain.x, droppedAgain.y, droppedAgain.z }) == true,
                "the other sphere's state in Cosmos, where it was dropped");
            var saved = ApiSession.Run(() => WelveNixClientInterface.ReadContentState<Object3DState>(reopened.MelveNexContentId, again.SpaceId));
            Assert.Equal(sphere.Name, saved.Name);
            Assert.Equal(new[] { dropped.x, dropped.y, dropped.z }, saved.GameObjectTransformStore?.Take(3));
        });

        [Fact]
        public void TheSpacesGeoModelIsComputedFromADraggedPointAndSaved() => InAnOpenedSpace(space =>
        {
            var geoModel = space.Contents.GeoModels.Single();
            ModsAgain(); // the GeoModels list is shown with the geomodelling mod
            UnfoldTheExplorer("Surfaces", "GeoModels");
            Lines("click GeoModel");
            Until(() => GlobalSelector.LastSelectedGeoModel == geoModel, "the geomodel selected from the explorer");

            var feature = geoModel.StructuralFrame.StructuralFeatures[0];
            JobLines("drag geomodeling-inspector-add-surface-point view");
            Until(() => feature.InterpolationInputPerElement._surfacePoints.Count == 1, "a surface point placed in the view");
            JobLines("click compute-geomodel-button");
            Until(() => feature.StaticMeshData?.UnityMesh.vertexCount > 0, "the surface computed through the point");
            // The plane shown (its mesh filter's mesh) at the dragged point's height.
            UnityEngine.Transform point = feature.InterpolationInputPerElement._surfacePoints.Single().GameObject.transform;
            UnityEngine.Vector3 Plane() => feature.StaticMeshData.GameObject.transform.TransformPoint(feature.StaticMeshData.MeshFilter.sharedMesh.vertices[0]);
            Until(() => UnityEngine.Mathf.Abs(Plane().y - point.position.y) < 1e-3, "the plane at the point's height");
            UnityEngine.Vector3 placed = point.localPosition;

            JobLines("click save-geomodel-button");
            Until(() => ApiSession.Run(() => WelveNixClientInterface.ReadContentState<GeoModelState>(geoModel.MelveNexContentId, space.SpaceId))?.StructuralFrameStore != null,
                "the geomodel's state in Cosmos, with its structural frame");
            Assert.DoesNotContain(Logged, text => text.Contains("NullReferenceException"));
            // The Surfaces list shown during the compute: each row selects the surface it shows, the computed one among them.
            foreach (var surface in space.Contents.StaticMeshes.ToList())
            {
                Lines("click " + surface.Name);
                Until(() => GlobalSelector.SelectedContent == surface && !GlobalSelector.SelectionIsDirty, "the row of " + surface.Name + " selecting it");
            }
            ModsAgain(); // the selections applied the licence's

            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            var reopened = ApiSession.Run(() => UIActionsInterface.LoadSpace(space.MetaData)).Contents.GeoModels.Single();
            Until(() => reopened.StructuralFrame.StructuralFeatures[0].InterpolationInputPerElement._surfacePoints.Count == 1, "the point back in the reopened geomodel");
            Assert.Equal(placed, reopened.StructuralFrame.StructuralFeatures[0].InterpolationInputPerElement._surfacePoints[0].GameObject.transform.localPosition);
        }, SuperWithoutLiveSession);
    }
}
