/*
 * Drives a seeded space through ApiSession and checks the program's state after each step. Opening
 * loads and selects the space with its pivot, exaggeration and contents, and unloading drops it
 * from the loaded set and from the user space. Selection history steps back and then up, and
 * camera focus pulls the camera to the selected mesh. Each test opens its own seeded space.
 */
using System.Linq;
using MelveNex.Core.GlobalAppState;
using MelveNex.UI.UIActions;
using MelveNex.API.App.Routines;
using MelveNex.API.Selection;
using MelveNex.Core.PrimalAppState;
using UnityEngine;
using Xunit;

namespace MelveNex.Tests.API
{
    public class SpaceJobsTests
    {
        [Fact]
        public void OpenSpaceLoadsItsMetaStateAndDataThenUnloadRemovesIt()
        {
            var space = ApiSession.OpenSeededSpace();

            Assert.True(LoadedSpaces.IsLoaded(space));
            Assert.Equal(ApiSession.SeededPivotName, space.ContentMeta.PivotModifier.Name);
            Assert.Equal(ApiSession.SeededExaggeration, space.SpaceState.VerticalExaggeration);
            // Assert.Single checks that there is exactly one static mesh and returns it, so the
            // name check also fails on zero or several meshes.
            Assert.Equal("rock", Assert.Single(space.Contents.StaticMeshes).Name);
            Assert.Single(space.Contents.Well);
            // Opening leaves the new space as the selected content.
            Assert.Same(space, GlobalSelector.SelectedContent);

            ApiSession.Run(() => UIActionsInterface.UnloadSpace(space));
            Assert.False(LoadedSpaces.IsLoaded(space));
            // Unloading must remove the space from the hierarchy's user space, not only from the
            // loaded set.
            Assert.DoesNotContain(space, AppState.MelveNexHierarchy.UserSpace.Contents.Spaces);
        }

        [Fact]
        public void SelectionWalksBackAndUpToTheSpace()
        {
            var space = ApiSession.OpenSeededSpace();
            var rock = space.Contents.StaticMeshes[0];

            ApiSession.Run(() => SelectionAPI.SelectContent(rock));
            ApiSession.Run(() => SelectionAPI.SelectContent(space.Contents.Well[0]));
            // MoveBack steps the history from the well back to the rock selected before it.
            ApiSession.Call(UIActionsSelection.MoveBack);
            // A selection started while another runs is dropped (SelectionAPI's guard): wait for it to end.
            ApiSession.Until(() => GlobalSelector.SelectedContent == rock && !GlobalSelector.SelectionIsDirty);
            // SelectUp moves from the rock to its parent, the space.
            ApiSession.Call(UIActionsSelection.SelectUp);
            ApiSession.Until(() => GlobalSelector.SelectedContent == space);
        }

        [Fact]
        public void CameraFocusOnTheSelectionMovesTheCamera()
        {
            var rock = ApiSession.OpenSeededSpace().Contents.StaticMeshes[0];
            ApiSession.Run(() => SelectionAPI.SelectContent(rock));
            Transform camera = MelveNexScene.MainCamera.transform;
            // Puts the camera at a known far point first, so the distance check measures where
            // focusing moved it.
            camera.position = new Vector3(500, 500, 500);

            ApiSession.Run(() => CameraActions.FocusSelection(true));

            Assert.True(Vector3.Distance(camera.position, rock.GameObject.transform.position) < 100);
        }
    }
}
