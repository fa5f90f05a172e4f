/*
 * Checks that a fixed demo space can be loaded in offline mode, taking screenshot checks before
 * and after. TestAll creates the shared test record, applies the standard start state, runs the
 * offline scenario and then applies the end state before finalizing the record. The scenario
 * reuses TestActionsInterface for selecting the space and focusing the camera, and otherwise
 * presses buttons itself.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.GUI.WelveNia;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.Reporting;
using MelveNex.Testing.TestActions;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Testing.Tests.Integration.General
{
    public static class JalnelioDemoTests
    {
        /// <summary>
        /// Shared by both methods: TestAll must create it before the scenario uses it for
        /// screenshot checks.
        /// </summary>
        static WelveNixTest _test;

        const string JalnelioSpaceId = "test-jalnelio-demo";

        public static async Task TestAll()
        {
            _test = new WelveNixTest("JalnelioDemo");

            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            
            await TestLoadingJalnelioOffline();

            await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
            
            // Finalized only after the end state is applied, so the record covers the whole run.
            await _test.Finalize(true);
        }

        static async Task TestLoadingJalnelioOffline()
        {
            await InputSimulation.Activate(UIToolkitElements.OfflineStartButton, 1000);
            await _test.InsertScreenshotCheck("offline-mode");

            await InputSimulation.Activate(UIToolkitElements.OpenProjectsButton, 1000);
            await TestActionsInterface.TA_SelectAvailableSpace(JalnelioSpaceId);
            
            await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, 1000);
            await InputSimulation.Activate(UIToolkitElements.LoadSpaceButton, 1000);

            // Unlike TA_LoadSpace, this check does not also wait for all loading to stop; it only
            // needs the first down-tree space loaded and selected.
            await Async.WaitUntilTrue(() =>
            {
                var space = MelveNexHierarchy.UserSpace.DownTreeSpaces.FirstOrDefault();
                return space != null && LoadedSpaces.IsLoaded(space) && GlobalSelector.LastSelectedSpace == space;
            }, 25f, 1);
            
            // Loading this space shows a popup, and it is dismissed here before the camera is
            // moved.
            await InputSimulation.Activate(PopupWindowFactory.AcceptButton, 1000);

            await TestActionsInterface.TA_GoToSelection();
            
            // Both panels are closed so the final screenshot shows only the loaded space.
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            await InputSimulation.Activate(UIToolkitElements.CloseInspectorButton, 1000);

            await _test.InsertScreenshotCheck("jalnelio-project-loaded");
        }
    }
}
