using System.Linq;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Tests.UIJobs;
using RLD;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.Platforms
{
    /// <summary>
    /// The desktop player's paths that other names of its platform and explorer tab lead to: the local explorer
    /// (jobs B.13, C.24) and the camera speed settings (job I.49), at the running program.
    /// </summary>
    public class DesktopJobsTests
    {
        [Fact]
        public void TheLocalExplorerListsALoadedSpacesMeshAsARowThatSelectsItAndItsUnloadButtonUnloadsTheSpace()
        {
            SignInAlice();
            SpaceJobsTests._seeded ??= SeedSpaces();
            Lines("click qb-button-projects");
            Until(() => AvailableProjects.List.Any(p => p.SpaceId == SpaceJobsTests._seeded.SpaceId), "alice's spaces listed");
            SpaceJobsTests.SelectSeeded();
            WithBasicMods(() =>
            {
                ClickLoadButton();
                // The load ends with the camera's 2.5 s focus, run frame by frame.
                Until(() => LoadedSpaces.IsLoaded(SpaceJobsTests._seeded) && !LoadedSpaces.CurrentlyLoadingAnySpace, "the space loaded", 90);
                MelveNexSpace space = LoadedSpaces.LoadedSpace;

                Lines("click qb-button-explorer");
                Assert.Equal(ExplorerTab.LocalData, OtherVolatileState.SelectedExplorerTab);
                // The space's group opens, then its Surfaces list: the seeded mesh is a row there.
                Lines("click expansion-panel-top", "click Surfaces", "click rock");
                Until(() => GlobalSelector.SelectedContent == space.Contents.StaticMeshes.Single() && !GlobalSelector.SelectionIsDirty, "the mesh selected", 60);

                // The space's group selects it again (its inspector button), and the local explorer's unload button unloads it.
                Lines("click open-in-inspector-button");
                Until(() => GlobalSelector.SelectedContent == space && !GlobalSelector.SelectionIsDirty, "the space selected", 60);
                Lines("click unload-space");
                Until(() => !LoadedSpaces.AnySpaceIsLoaded && !MelveNexHierarchy.UserSpace.Contents.Spaces.Contains(space), "the space unloaded", 60);
            });
            NothingLogged();
        }

        [Fact]
        public void TheLookSpeedSettingIsAppliedToTheDesktopCamera()
        {
            SignInAlice();
            Until(() => GlobalSettingsState.EverApplied, "the saved settings applied");

            // The zoom speed is applied too, then adapted every frame by the level design helper.
            Assert.Equal(GlobalSettingsState.AppliedInstance.Camera.LookSpeed.Value,
                MonoSingleton<RTFocusCamera>.Get.LookAroundSettings.StandardLookAroundSensitivity);
        }
    }
}
