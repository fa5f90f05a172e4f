/*
 * End-to-end test that creates a temporary space, imports an OBJ model with a texture into it,
 * makes the space available offline, reloads it in offline mode and finally deletes it, with
 * screenshot and value checks along the way. Run wraps _Run so any exception is logged instead of
 * propagating, which lets the runner move on to the next test. The static _test record is assigned
 * at the start of _Run and used by every later check. OpenObjImporter and FillObjImportFields are
 * internal and must be called in that order, because the fill step writes into fields the importer
 * opens.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.MetaData;
using MelveNex.Testing.Reporting;
using MelveNex.Testing.TestActions;
using MelveNex.UI.Callbacks.Screen.Static.Windows.Importers;
using WelveNia.InputControls.Advanced;
using UnityEngine;

namespace MelveNex.Testing.Tests.UberTests
{
    public static class UberTest0
    {
        private static WelveNixTest _test;

        private static WelveNixTestAccount BasicTestAccount => WelveNixTestAccounts.Basic0;
        
        public static async Task Run()
        {
            try
            {
                await _Run();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static async Task _Run()
        {
            // Init
            _test = new WelveNixTest("UberTest0");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            
            // Login
            await TestActionsInterface.TA_Login(BasicTestAccount);

            // Create and select new space
            AvailableProjectItem availableSpace = await TestActionsInterface.TA_CreateNewSpace("Temp UberTest 0");
            await InputSimulation.Activate(UIToolkitElements.CloseInspectorButton, 1000);
            // Kept because its MetaData is what the deletion at the end needs; availableSpace
            // alone is used for reloading and for the list checks.
            var space = await TestActionsInterface.TA_LoadSpace(availableSpace.SpaceId);
            await TestActionsInterface.TA_GoToSelection();
            
            // Import a model
            await ImportObj();
            await TestActionsInterface.TA_GoToSelection();
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            
            
            // Wait until loaded
            await Async.WaitForFrames(20);
            // Waits a fixed 20 frames, then until no async change has been in progress for 10
            // consecutive frames, before the screenshot of the imported model.
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(10, 600, 360);
            
            // Screenshot
            await _test.InsertScreenshotCheck("imported-obj");
            
            // Space offline availability
            await TestActionsInterface.TA_ActivateQuickBarButtonFor(UIToolkitElements.UnloadSpaceQuickbarPanel);
            await InputSimulation.Activate(UIToolkitElements.UnloadSpace, 1000);
            await InputSimulation.Activate(UIToolkitElements.OpenProjectsButton, 1000);
            await TestActionsInterface.TA_SelectAvailableSpace(availableSpace.SpaceId);
            await TestActionsInterface.TA_ActivateQuickBarButtonFor(UIToolkitElements.OfflineAvailabilityQuickbarPanel);
            await InputSimulation.Activate(UIToolkitElements.OfflineAvailabilityExpansionPanel, 1000);
            await InputSimulation.Activate(UIToolkitElements.ProjectAvailableOfflineToggle, 1000);
            // Blocks until the offline API reports the space as available, so the explorer is
            // closed and the screenshot taken only after the switch has taken effect.
            await Async.WaitUntilTrue(() => OfflineModeAPI.AvailableOffline(availableSpace.SpaceId));
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            
            // Screenshot
            await _test.InsertScreenshotCheck("made-available-offline");
            
            // Relog
            await TestActionsInterface.TA_Logout();
            // After logout, the offline start button opens an offline session, in which the same
            // space id is loaded again.
            await InputSimulation.Activate(UIToolkitElements.OfflineStartButton, 1000);

            await TestActionsInterface.TA_LoadSpace(availableSpace.SpaceId);
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            
            // Screenshot
            await _test.InsertScreenshotCheck("loaded-space-offline");
            
            // Relog with connection
            await TestActionsInterface.TA_Logout();
            await TestActionsInterface.TA_Login(BasicTestAccount);
            
            // Delete space
            await _test.InsertValueCheck(AvailableProjects.List.Contains(availableSpace), "NewSpaceAvailableBeforeCleanup");
            await TestActionsInterface.TA_DeleteSpace(space.MetaData);
            await _test.InsertValueCheck(!AvailableProjects.List.Contains(availableSpace), "NewSpaceUnavailableAfterCleanup");
            
            // End
            await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
            await _test.Finalize(true);
        }

        private static async Task ImportObj()
        {
            // Importing starts only once no async change has been in progress for 5 consecutive
            // frames.
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10, 360);

            await OpenObjImporter();
            await FillObjImportFields();

            // After the import button, a fixed 60-frame wait comes before the check for 10
            // consecutive frames without an async change.
            await InputSimulation.Activate(UIToolkitElements.ImportDataButton, 1200);
            
            await Async.WaitForFrames(60);
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(10, 10, 600);
        }

        internal static async Task OpenObjImporter()
        {
            await InputSimulation.Activate(UIToolkitElements.ExplorerDataImporter, 1000);
            await InputSimulation.Activate(UIToolkitElements.ExpandRightObj, 1000);
            await InputSimulation.Activate(UIToolkitElements.ObjPathExpandDown, 1000);
        }

        internal static async Task FillObjImportFields()
        {
            // The texture field is added first because the texture path is written to the First
            // entry of ObjImporter.TexturePaths, which throws if that list is empty.
            await InputSimulation.Activate(UIToolkitElements.AddTextureField, 1000);
            
            UIToolkitElements.ObjDataNameField.value = "Test Data";

            // Both paths are appended directly to InputDataPath, so it must end with a separator,
            // as the default does; the relative part uses forward slashes.
            UIToolkitElements.PathToObj.value   = WelveNixTestConfig.Instance.InputDataPath + @"Obj/Aachen/Aachen_webMercator.obj";
            ObjImporter.TexturePaths.First().value = WelveNixTestConfig.Instance.InputDataPath + @"Obj/Aachen/Aachen_webMercator.png";
            
            // The values are set directly rather than typed, and three frames pass before
            // returning.
            await Async.WaitForFrames(3);
        }
    }
}
