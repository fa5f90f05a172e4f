/*
 * Test that changes a mesh colour as one account and checks how it looks from a second account,
 * then lets that account change it and returns to the first to roll back. It runs three sessions
 * in sequence on the same space: SuperTestAccount sets red, FreeTestAccount views it and sets
 * green, then SuperTestAccount views the result and rolls back. Each session repeats the same
 * load, close explorer, go to selection steps, and the screenshot checks record what each account
 * sees. Run logs any exception from _Run rather than rethrowing.
 */
using System;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.MetaData;
using MelveNex.Testing.Reporting;
using MelveNex.Testing.TestActions;
using MelveNex.UI.Callbacks.Screen;
using UnityEngine;

namespace MelveNex.Testing.Tests.UberTests
{
    public static class UberTest2
    {
        private static WelveNixTest _test;
        
        /// <summary>
        /// Returns Basic0, the same account UberTest0 and UberTest1 log in with.
        /// </summary>
        private static WelveNixTestAccount SuperTestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestAccount FreeTestAccount => WelveNixTestAccounts.Free0;
        private static WelveNixTestSpace TestSpace => WelveNixTestSpaces.UberTest2;
        private const string RedHex = "CD0108FF";
        private const string GreenHex = "3DCB14FF";
        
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
            _test = new WelveNixTest("UberTest2");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);

            // Login
            await TestActionsInterface.TA_Login(SuperTestAccount);

            // Load space
            await TestActionsInterface.TA_LoadSpace(TestSpace);
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            await TestActionsInterface.TA_GoToSelection();
            
            // Select available asset
            await TestActionsInterface.TA_SelectMesh(1);
            
            // Open inspector
            await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, 1000);

            // Apply Color Change
            await InputSimulation.Activate(UIToolkitElements.MeshColorPickerButton, 1000);
            // This session writes through ScreenInterface.MeshColorPicker, while the free session
            // writes through TempGUIControls.OpenedMeshColorPicker.
            ScreenInterface.MeshColorPicker.HexadecimalInput.value = RedHex;
            
            // Close Ui
            await InputSimulation.Activate(UIToolkitElements.CloseInspectorButton, 1000);

            // Screenshot
            await _test.InsertScreenshotCheck("super-changed-mesh-color");

            // Logout
            await TestActionsInterface.TA_Logout();
            
            // Login free user
            await TestActionsInterface.TA_Login(FreeTestAccount);

            // Load space
            await TestActionsInterface.TA_LoadSpace(TestSpace);
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            await TestActionsInterface.TA_GoToSelection();

            // Screenshot
            await _test.InsertScreenshotCheck("free-viewed-new-mesh-color");
            
            // Select available asset
            await TestActionsInterface.TA_SelectMesh(1);

            // Open inspector
            await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, 1000);
            
            // Apply Color Change
            await InputSimulation.Activate(UIToolkitElements.MeshColorPickerButton, 1000);
            TempGUIControls.OpenedMeshColorPicker.HexadecimalInput.value = GreenHex;
            
            // Close Ui
            await InputSimulation.Activate(UIToolkitElements.CloseInspectorButton, 1000);

            // Screenshot
            await _test.InsertScreenshotCheck("free-modified-mesh-color");

            // Logout free user
            await TestActionsInterface.TA_Logout();
            
            // Login super user
            await TestActionsInterface.TA_Login(SuperTestAccount);
            
            // Load space
            await TestActionsInterface.TA_LoadSpace(TestSpace);
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            await TestActionsInterface.TA_GoToSelection();

            // Screenshot
            await _test.InsertScreenshotCheck("super-views-mesh-after-free-modified-locally");

            // Select available asset
            await TestActionsInterface.TA_SelectMesh(1);

            // Open inspector
            await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, 1000);
            
            // Apply Color Change
            await InputSimulation.Activate(UIToolkitElements.MeshColorPickerButton, 1000);
            
            // Roll back change
            await InputSimulation.Activate(UIToolkitElements.MeshColorPickerRollbackButton, 1000);
            await _test.InsertScreenshotCheck("super-rolls-back");
            
            // End
            await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
            await _test.Finalize(true);
        }
    }
}
