/*
 * Integration test that makes a known space available offline, logs out, starts the app in offline
 * mode and loads that space, with screenshot checks at each stage. Run creates the shared _test
 * record and then calls the three helpers in a fixed order, since each relies on the state the
 * previous one leaves: a logged-in session, a space ready offline, then an offline session. Unlike
 * the uber tests, Run catches nothing, so a failing step ends the test before Finalize and the
 * exception reaches the caller.
 */
using System;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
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
using UnityEngine;

namespace MelveNex.Testing.Tests.Integration.Tutorial
{
    public static class MakeSpaceAvailableOfflineTest
    {
        /// <summary>
        /// Assigned at the start of Run and used by every helper for screenshot checks, so the
        /// helpers work only after Run has set it.
        /// </summary>
        private static WelveNixTest _test;
        
        private static WelveNixTestAccount TestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestSpace TestSpace => WelveNixTestSpaces.TestSimple;
        
        public static async Task Run()
        {
            // Init
            _test = new WelveNixTest("Offline");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            
            // Login
            await TestActionsInterface.TA_Login(TestAccount);
            await _test.InsertScreenshotCheck("logged-in");
            
            // Offline availability
            await MakeSpaceAvailableOffline();
            
            // Log out and in offline
            await TestActionsInterface.TA_Logout();
            await _test.InsertScreenshotCheck("logged-out");
            await EnterOfflineMode();
            
            // Load space while offline
            await LoadSpaceWhileOffline();
            
            // End
            await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
            await _test.Finalize(true);
        }

        private static async Task MakeSpaceAvailableOffline()
        {
            // Open the project browser
            await InputSimulation.Activate(UIToolkitElements.OpenProjectsButton, 1000);
            
            // Select project
            await TestActionsInterface.TA_SelectAvailableSpace(TestSpace);
            
            // Open inspector
            await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, 1000);
            
            // Wait for ui to load
            await Async.WaitForFrames(3);
            await AsyncAppState.WaitUntilNothingIsLoading();

            // Open the offline availability panel
            if (!UIToolkitElements.OfflineAvailabilityExpansionPanel.IsExpanded)
            {
                await InputSimulation.Activate(UIToolkitElements.OfflineAvailabilityExpansionPanel, 1000);
            }
            
            // Space might be already available offline.
            if (OfflineModeAPI.AvailableOffline(TestSpace.SpaceId))
            {
                // Toggle space off
                await InputSimulation.Activate(UIToolkitElements.ProjectAvailableOfflineToggle, 1000);
                
                // Wait for it
                await Async.WaitUntilTrue(() => !OfflineModeAPI.AvailableOffline(TestSpace.SpaceId));
                await Task.Delay(300);
            }
            
            // Toggle space on
            await InputSimulation.Activate(UIToolkitElements.ProjectAvailableOfflineToggle, 1000);
            
            // Wait for it
            await Async.WaitUntilTrue(() => OfflineModeAPI.AvailableOffline(TestSpace.SpaceId));
        
            // Close panels
            await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            // Taken after the explorer is closed but before the inspector is closed.
            await _test.InsertScreenshotCheck("space-available-offline");
            await InputSimulation.Activate(UIToolkitElements.CloseInspectorButton, 1000);
        }

        private static async Task EnterOfflineMode()
        {
            // Go offline
            await InputSimulation.Activate(UIToolkitElements.OfflineStartButton, 1000);
            await _test.InsertScreenshotCheck("offline");
        }
        
        private static async Task LoadSpaceWhileOffline()
        {
            await TestActionsInterface.TA_LoadSpace(TestSpace);
            
            // Each close button is pressed only when its panel is not already closed, so the final
            // screenshot is taken with both panels shut whatever state loading left them in.
            if (!UIToolkitElements.ExplorerPanel.IsClosed)
                await InputSimulation.Activate(UIToolkitElements.CloseExplorerButton, 1000);
            
            if (!UIToolkitElements.InspectorPanel.IsClosed)
                await InputSimulation.Activate(UIToolkitElements.CloseInspectorButton, 1000);
            
            await TestActionsInterface.TA_GoToSelection();
            await _test.InsertScreenshotCheck("space-loaded-offline");
        }
    }
}
