/*
 * Test that loads a fixed space, selects its first static mesh, sets the mesh colour through the
 * colour picker's hex input, then rolls the change back, with a screenshot after each change. Run
 * logs any exception from _Run instead of rethrowing it, so a failure ends only this test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.MetaData;
using MelveNex.Testing.Reporting;
using MelveNex.Testing.TestActions;
using MelveNex.UI.Callbacks.Screen;
using UnityEngine;

namespace MelveNex.Testing.Tests.UberTests
{
    public static class UberTest1
    {
        private static WelveNixTest _test;

        private static WelveNixTestAccount TestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestSpace TestSpace => WelveNixTestSpaces.UberTest1;
        private const string RedHex = "CD0108FF";
        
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
            _test = new WelveNixTest("UberTest1");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);

            // Login and load space
            await TestActionsInterface.TA_Login(TestAccount);
            await TestActionsInterface.TA_LoadSpace(TestSpace);
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            await TestActionsInterface.TA_GoToSelection();
            
            // Select available asset
            GlobalSelector.LastSelectedSpace.Contents.StaticMeshes.First().WorldInteractableData.OnClickEvent.Invoke();

            // Wait for UI open properly
            await Async.WaitForFrames(30);
            
            // Open inspector
            await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, 1000);
            
            // Change color
            await InputSimulation.Activate(UIToolkitElements.MeshColorPickerButton, 1000);
            // The hex string is written straight into the opened picker's input field, with no
            // simulated typing and no wait before the screenshot.
            TempGUIControls.OpenedMeshColorPicker.HexadecimalInput.value = RedHex;

            // Screenshot
            await _test.InsertScreenshotCheck("changed-mesh-color");

            // Roll back
            await InputSimulation.Activate(UIToolkitElements.MeshColorPickerRollbackButton, 1000);

            // Screenshot
            await _test.InsertScreenshotCheck("rolled-back-mesh-color");

            // End
            await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
            await _test.Finalize(true);
        }
    }
}
