/*
 * Drives the app's own UI the way a user would, for integration tests: each public method opens
 * the panels it needs, presses buttons through input simulation, then polls shared app state until
 * the action has taken effect. Between steps the methods wait for the app to report no async
 * change in progress, so the next click doesn't land on a half-updated screen. The space methods
 * chain together: loading calls selection, selection moves the item to the top of the list before
 * choosing it, and creating or deleting checks the shared project list and the selected space
 * meta. State is read from static globals, so calls must run one after another, never in parallel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Testing.Helpers;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using WelveNia.Container;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.Testing.MetaData;
using MelveNex.UI.UIActions;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;

namespace MelveNex.Testing.TestActions
{
    public static class TestActionsInterface
    {
        /// <summary>
        /// Default delay passed to InputSimulation.Activate by most steps in this class.
        /// </summary>
        [Obsolete]
        internal const int ActionDelay = 1000;

        public static async Task TA_ActivateQuickBarButtonFor(QuickBarPanel quickBarPanel)
        {
            // The button may not exist yet when its panel is still being built, so wait up to 360
            // frames for it before activating it.
            await Async.WaitUntilTrue(() => UIToolkitInterface.QuickBarButton(quickBarPanel) != null,
                maxFramesToWait: 360);

            await InputSimulation.Activate(UIToolkitInterface.QuickBarButton(quickBarPanel),
                delay: ActionDelay);
        }

        public static async Task TA_Login(WelveNixTestAccount account)
        {
            // Fields are written directly, so the app must be idle first or a pending UI rebuild
            // could replace what is typed.
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            
            UIToolkitElements.LoginUser.value = account.User;
            UIToolkitElements.LoginPassword.value = account.Password;

            // A longer delay than ActionDelay gives the login request time to go out before the
            // 60-frame check below starts counting.
            await InputSimulation.Activate(UIToolkitElements.LoginButton, delay: 2400);
            
            await Async.WaitUntilTrue(() => SignedUserData.LoggedIn, maxFramesToWait: 60);
            
            await Async.WaitForFrames(10);
        }

        public static async Task TA_Logout()
        {
            // Yielding first lets work queued by the previous step start, so the following wait
            // sees it as in progress.
            await Task.Yield();
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            
            await UIActionsInterface.LogOut();
            await Task.Yield();

            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
        }

        /// <summary>
        /// Every caller treats the first list entry as the space it just created or selected.
        /// </summary>
        private static AvailableProjectItem FirstAvailableSpace => AvailableProjects.List.First();

        public static async Task<AvailableProjectItem> TA_CreateNewSpace(string name = "New Space")
        {
            // The same button is not used in both cases: when the explorer is already open, only
            // the projects tab is switched to.
            if (UIToolkitElements.ExplorerPanel.IsClosed)
                await InputSimulation.Activate(UIToolkitElements.OpenProjectsButton, delay: ActionDelay);
            else
                await InputSimulation.Activate(UIToolkitElements.ProjectsTabButton, delay: ActionDelay);

            if (UIToolkitElements.InspectorPanel.IsClosed)
                await InputSimulation.Activate(UIToolkitElements.OpenInspectorButton, delay: ActionDelay);

            // If the add click has already grown the list there is nothing to wait for; otherwise
            // wait for exactly one more entry, for example 3 before and 4 after.
            var oldSpaceCount = AvailableProjects.List.Count;
            await InputSimulation.Activate(UIToolkitElements.AddExplorerButton, delay: ActionDelay);
            if (AvailableProjects.List.Count == oldSpaceCount)
                await Async.WaitUntilTrue(() => AvailableProjects.List.Count == oldSpaceCount + 1);

            // A new space is expected at the front of the list with its default name; anything
            // else means the click added nothing or the order differs.
            if (!FirstAvailableSpace.Name.Equals("New Space"))
                throw new Exception("Expected space named New Space but found " + FirstAvailableSpace.Name);

            // The name is written both to the inspector field and to the list item, so the item
            // matches before the app refreshes it.
            UIToolkitElements.ProjectName.value = name;
            FirstAvailableSpace.Name = name;

            // Extra yields on both sides of the idle wait give the renaming time to start and to
            // settle before changes are accepted.
            await Task.Yield();
            await Task.Yield();
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            await Task.Yield();
            await Task.Yield();

            // Need to remember timetolive so our server actually saves
            GlobalSelector.SelectedSpaceMeta.TimeToLive = 300;
            
            await InputSimulation.Activate(UIToolkitElements.ProjectAcceptChanges, delay: ActionDelay);
            
            await Async.WaitForFrames(30);

            // Checked again after accepting, to confirm the saved name held and was not reset by a
            // refresh.
            if (!FirstAvailableSpace.Name.Equals(name))
                throw new Exception("Expected space named " + name + " but found " + FirstAvailableSpace.Name);

            await Async.WaitForFrames(30);

            return FirstAvailableSpace;
        }

        public static async Task TA_DeleteSpace(SpaceMetaData spaceMetaData)
        {
            // Kept as a reference so the final wait can test whether this exact item has left the
            // list.
            var availableSpace = spaceMetaData.AvailableProjectItem;

            await InputSimulation.Activate(UIToolkitElements.OpenProjectsButton, delay: ActionDelay);
            await TA_SelectAvailableSpace(availableSpace.SpaceId);
            
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            // Selection finishes asynchronously, so the delete call must not start until the
            // selected meta is this space; the longer idle wait after it lets that selection
            // settle.
            await Async.WaitUntilTrue(() => GlobalSelector.SelectedSpaceMeta.SpaceId == availableSpace.SpaceId);
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(30, 10);

            await UIActionsSpaceMeta.DeleteSpaceOnServerAndUpdateExplorer(spaceMetaData);
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(30, 10);

            // Deletion is confirmed only when the item is gone from the shared list, allowing up
            // to 360 frames.
            await Async.WaitUntilTrue(() =>
            {
                return !AvailableProjects.List.Contains(availableSpace);
            }, maxFramesToWait: 360);
        }

        public static async Task TA_SelectAvailableSpace(WelveNixTestSpace testSpace)
        {
            await TA_SelectAvailableSpace(testSpace.SpaceId);
        }

        public static async Task TA_SelectAvailableSpace(string spaceId)
        {
            // The item list is only read when the explorer is open; after opening it, wait for the
            // metadata refresh so itemsSource holds current items.
            if (UIToolkitElements.ExplorerPanel.IsClosed)
            {
                await InputSimulation.Activate(UIToolkitElements.OpenExplorerButton, delay: ActionDelay);
                await Task.Yield();
                await Async.WaitUntilTrue(() => !SyncingState.RefreshingMetaData);
                await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            }

            // foreach casts each entry to AvailableProjectItem, so an entry of another type would
            // throw an InvalidCastException.
            foreach (AvailableProjectItem item in UIToolkitElements.ExplorerAvailableProjectsList.itemsSource)
                if (item.SpaceId == spaceId)
                {
                    // The item is moved to the top before selecting, which puts it where
                    // FirstAvailableSpace reads it.
                    await TA_MoveAvailableProjectItemToBeginningOfList(item);
                    await UIActionsSpaceMeta.SelectSpaceMeta(item);

                    // The two waits share one 360-frame budget: the second gets 360 minus the
                    // value the first returns.
                    var by = await Async.WaitUntilTrue(() => !SyncingState.RefreshingMetaData,
                        maxFramesToWait: 360);

                    await Async.WaitUntilTrue(() => GlobalSelector.SelectedSpaceMeta.SpaceId == item.SpaceId,
                        maxFramesToWait: 360 - by);
                    
                    return;
                }

            // A missing id is logged, not thrown, so the caller carries on and its own later waits
            // are what fail.
            Debug.LogError("Test space " + spaceId + " is not available.");
        }

        static async Task TA_MoveAvailableProjectItemToBeginningOfList(AvailableProjectItem item)
        {
            // Reorders the user's list through the user API; the idle wait lets that change reach
            // the explorer.
            UserAPI.MoveToTop(item);
            
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
        }

        public static async Task<MelveNexSpace> TA_LoadSpace(WelveNixTestSpace testSpace)
        {
            return await TA_LoadSpace(testSpace.SpaceId);
        }

        public static async Task<MelveNexSpace> TA_LoadSpace(AvailableProjectItem availableSpace)
        {
            return await TA_LoadSpace(availableSpace.SpaceId);
        }

        public static async Task<MelveNexSpace> TA_LoadSpace(string spaceId)
        {
            // Whichever way the explorer is reached, it ends up on the projects tab before
            // selecting.
            if (UIToolkitElements.ExplorerPanel.IsClosed)
            {
                await InputSimulation.Activate(UIToolkitElements.OpenProjectsButton, delay: ActionDelay);
                await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            }
            else
            {
                await InputSimulation.Activate(UIToolkitElements.ProjectsTabButton, delay: ActionDelay);
                await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            }

            await TA_SelectAvailableSpace(spaceId);
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);

            // Selection can finish later than the idle wait, so the load button is only pressed
            // once the selected meta matches spaceId.
            await Async.WaitUntilTrue(() => GlobalSelector.SelectedSpaceMeta.SpaceId == spaceId);

            await TA_ActivateQuickBarButtonFor(UIToolkitElements.LoadSpaceQuickbarPanel);
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);

            await InputSimulation.Activate(UIToolkitElements.LoadSpaceButton, delay: ActionDelay);

            MelveNexSpace space = null;

            // Loading is done when the first down-tree space of the user space is loaded, is the
            // last selected space and no space is still loading; this can take up to 4800 frames.
            await Async.WaitUntilTrue(() =>
            {
                space = MelveNexHierarchy.UserSpace.DownTreeSpaces.FirstOrDefault();
                return space != null && LoadedSpaces.IsLoaded(space) && GlobalSelector.LastSelectedSpace == space && !LoadedSpaces.CurrentlyLoadingAnySpace;
            }, maxFramesToWait: 4800);

            // space holds whatever the last poll found, and only a null result is turned into an
            // exception here.
            if (space == null) throw new NullReferenceException("Failed to load test space " + spaceId);

            return space;
        }

        public static async Task TA_GoToSelection()
        {
            await AsyncAppState.WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(5, 10);
            
            // Passes true only when the platform is mobile.
            await CameraActions.FocusSelection(AppConfig.Platform == Platform.Mobile);
            await Async.WaitUntilTrue(() => !CameraActions.CameraIsRefocusing, maxFramesToWait: 360);
        }

        public static async Task TA_SelectMesh(int meshIndex)
        {
            // Invokes the mesh's click handler directly, without simulated input, to select it in
            // the last selected space.
            GlobalSelector.LastSelectedSpace.Contents.StaticMeshes[meshIndex].WorldInteractableData.OnClickEvent.Invoke();
            
            await Async.WaitForFrames(30);
        }
    }
}
