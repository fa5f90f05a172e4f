/*
 * Test of space sharing between two accounts: the basic account creates a temporary space and
 * shares it with the free account by user name, the free account must then see and load it, and
 * after the owner deletes it neither account may list it. Each value check uses
 * AvailableProjects.FirstWithIdOrNull, where null means the id is not listed for the current
 * login. Run logs any exception from _Run rather than rethrowing.
 */
using System;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Testing.Helpers;
using MelveNex.Testing.MetaData;
using MelveNex.Testing.Reporting;
using MelveNex.Testing.TestActions;
using UnityEngine;

namespace MelveNex.Testing.Tests.UberTests
{
    public static class UberTest3
    {
        private static WelveNixTest _test;

        private static WelveNixTestAccount BasicTestAccount => WelveNixTestAccounts.Basic0;
        private static WelveNixTestAccount FreeTestAccount => WelveNixTestAccounts.Free0;
        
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
            _test = new WelveNixTest("UberTest3");
            await StandardAppStates.Apply(StandardAppStartState.FullTestStart);
            
            // Create a space as Basic
            await TestActionsInterface.TA_Login(BasicTestAccount);
            AvailableProjectItem availableSpace = await TestActionsInterface.TA_CreateNewSpace("Temp UberTest 3");
            
            await _test.InsertValueCheck(AvailableProjects.FirstWithIdOrNull(availableSpace.SpaceId) != null, "space-exists-for-owner-after-creation");
            
            // Share the space
            await InputSimulation.Activate(UIToolkitElements.OpenSharingButton, 1000);
            // The free account's User value is written directly into the share field before the
            // share button is pressed.
            UIToolkitElements.ShareSpaceTextField.value = FreeTestAccount.User;
            await InputSimulation.Activate(UIToolkitElements.ShareSpaceButton, 1000);
            // A fixed 60 frames pass after sharing before logout; nothing else waits for the share
            // to complete.
            await Async.WaitForFrames(60);
            await TestActionsInterface.TA_Logout();
            
            // Log in as the shared user to make sure new spaces are recognized.
            await TestActionsInterface.TA_Login(FreeTestAccount);
            await _test.InsertValueCheck(AvailableProjects.FirstWithIdOrNull(availableSpace.SpaceId) != null, "space-exists-for-shared-user-after-sharing");
            // Loaded as the shared user; the returned space's MetaData is what the owner's delete
            // call uses later.
            var space = await TestActionsInterface.TA_LoadSpace(availableSpace);
            await TestActionsInterface.TA_Logout();
            
            // Log back in with basic
            await TestActionsInterface.TA_Login(BasicTestAccount);
            
            // Delete the space
            await TestActionsInterface.TA_DeleteSpace(space.MetaData);
            await _test.InsertValueCheck(AvailableProjects.FirstWithIdOrNull(availableSpace.SpaceId) == null, "space-does-not-exist-for-owner-after-deleting");
            await TestActionsInterface.TA_Logout();
            
            // Log back in as shared to ensure the space is not recognized.
            await TestActionsInterface.TA_Login(FreeTestAccount);
            // This last check runs in a new free-account session that starts after the owner's
            // deletion.
            await _test.InsertValueCheck(AvailableProjects.FirstWithIdOrNull(availableSpace.SpaceId) == null, "space-does-not-exist-for-shared-user-after-deleting");
            
            // End
            await StandardAppStates.Apply(StandardAppEndState.FullTestEnd);
            await _test.Finalize(true);
        }
    }
}
