/*
 * Connects the remote-spaces explorer list to the server and to selection. Opening the explorer
 * starts a sync that fetches available projects and then picks a sensible row. Changing the
 * selected row, directly or through SetSpaceMetaListSelection, reaches OnListViewSelectionChange,
 * which leaves edit mode and selects that space's meta. Dragging rows to a new order posts the
 * whole list back, and a sort button toggles whether the list is reorderable. List contents live
 * in AvailableProjects.List and the current choice in GlobalSelector, which these methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.AppStateChangeCallbacks;
using MelveNex.API.User;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.UI.Callbacks.Screen.Static.Inspector;
using MelveNex.UI.UIActions;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Explorer
{
    internal static class GUIExplorerRemoteSpaceCallbacks
    {
        private const int ScheduleTimer = 50;
        
        /// <summary>
        /// Call once at startup, since every call adds handlers again and each list event would
        /// then run them more than once.
        /// </summary>
        public static void RegisterCallbacksRemoteSpace()
        {
            RegisterCallbackOnOpeningAvailableSpacesExplorer();
            
            
            UIToolkitElements.ExplorerAvailableProjectsList.selectionChanged += async _ => await OnListViewSelectionChange(_); 
            // After any drag reorder the full reordered list is posted, not just the moved item.
            UIToolkitElements.ExplorerAvailableProjectsList.itemIndexChanged += async (_, __) =>
            {
                await UserAPI.PostAvailableProjects(AvailableProjects.List.ToList());
            };

            // Flips the current reorderable flag, so each press of the sort button switches
            // reordering on or off.
            void ActivateReorderList()
            {
                SetAvailableProjectSorting(!UIToolkitElements.ExplorerAvailableProjectsList.reorderable);
            }
            
            // Keeps the list's reorderable flag and the sort button's active look in step.
            void SetAvailableProjectSorting(bool sorting)
            {
                UIToolkitElements.ExplorerAvailableProjectsList.reorderable = sorting;
                UIToolkitElements.SortList.SetActive(sorting, false);
            }
            
            // Every listed platform starts with reordering off. Any other platform throws here,
            // before the sort button's click handler below is attached.
            switch (AppConfig.Platform)
            {
                case Platform.MetaQuest3:
                case Platform.XR:
                case Platform.Android:
                case Platform.Desktop:
                    SetAvailableProjectSorting(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            UIToolkitElements.SortList.Button.clicked += ActivateReorderList;
        }

        /// <summary>
        /// The negative-index guard drops the -1 step that SetSpaceMetaListSelection makes, so that
        /// step selects nothing.
        /// </summary>
        private static async Task OnListViewSelectionChange(IEnumerable<object> chosenItem)
        {
            if (UIToolkitElements.ExplorerAvailableProjectsList.selectedIndex < 0)
            {
                return;
            }

            if (chosenItem.FirstOrDefault() is not AvailableProjectItem spaceListItem)
            {
                return;
            }
            
            // Any open edit is cancelled before a different space's meta is loaded into the
            // inspector.
            if (ControlsState.OnEditMode)
            {
                GUIInspectorRemoteSpaceMeta.CancelEditingMode();
            }
            
            await UIActionsSpaceMeta.SelectSpaceMeta(spaceListItem);
        }

        private static void RegisterCallbackOnOpeningAvailableSpacesExplorer()
        {
            void OnOpeningAvailableSpacesExplorer()
            {
                // The task is discarded, so this handler neither waits for the sync nor sees an
                // exception that SyncIntuitiveSpaces rethrows.
                _ = SyncIntuitiveSpaces();
            }
            
            UIToolkitCommonEvents.OnRemoteExplorerOpened += OnOpeningAvailableSpacesExplorer;
        }
        
        #region Private methods.

        /// <summary>
        /// Clearing to -1 first means even the current index counts as a new selection, so
        /// selectionChanged fires again and the meta reloads. Task.Yield puts the second
        /// SetSelection in a later continuation.
        /// </summary>
        internal static async Task SetSpaceMetaListSelection(int index)
        {
            UIToolkitElements.ExplorerAvailableProjectsList.SetSelection(-1);
            await Task.Yield();
            UIToolkitElements.ExplorerAvailableProjectsList.SetSelection(index);
        }

        /// <summary>
        /// Acts only when no content is selected. It first tries the last selected space if it is
        /// still loaded, then the selected space meta matched by SpaceId, and otherwise row 0.
        /// Example: if SelectedSpaceMeta's SpaceId is not in the list, FindIndex gives -1 and row 0
        /// is chosen.
        /// </summary>
        private static async Task SelectIntuitiveSpaceMeta()
        {
            if (!GlobalSelector.IsSelected(GlobalSelector.SelectedContent))
            {
                if (GlobalSelector.LastSelectedSpace != null && LoadedSpaces.IsLoaded(GlobalSelector.LastSelectedSpace))
                {
                    await SelectMetaOfLastSelectedSpace();
                    return;
                }

                if (GlobalSelector.SelectedSpaceMeta != null)
                {
                    var index = AvailableProjects.List.FindIndex(x => x.SpaceId == GlobalSelector.SelectedSpaceMeta.SpaceId);
                    
                    if (index == -1)
                    {
                        await SelectFirstSpaceMeta();
                        return;
                    }
                    
                    await SetSpaceMetaListSelection(index);
                    return;;
                }
                
                await SelectFirstSpaceMeta();
            }
        }

        /// <summary>
        /// Row 0 is selected without checking that the list has any rows.
        /// </summary>
        private static async Task SelectFirstSpaceMeta()
        {
            await SetSpaceMetaListSelection(0);
        }

        /// <summary>
        /// Expects LastSelectedSpace to be non-null. The only caller checks this first.
        /// </summary>
        private static async Task SelectMetaOfLastSelectedSpace()
        {
            var index = AvailableProjects.List.FindIndex(x => x.SpaceId == GlobalSelector.LastSelectedSpace.SpaceId);

            if (index == -1)
            {
                await SelectFirstSpaceMeta();
                return;
            }
            
            await SetSpaceMetaListSelection(index);
        }
        
        /// <summary>
        /// After TempNewSpace, row 0 is selected and the items redrawn before the inspector opens.
        /// </summary>
        internal static async Task AddTempNewProjectAndUpdateExplorer()
        {;
            await UserAPI.TempNewSpace();
            await SetSpaceMetaListSelection(0);
            UIToolkitElements.ExplorerAvailableProjectsList.RefreshItems();
            UIToolkitInterface.OpenInspector();
        }
        
        /// <summary>
        /// The loading token appears in the user log only when offline mode is off, but it is
        /// completed in every case. On a failed sync, row 0 is chosen unless LastSelectedSpace is
        /// selected, and the exception is rethrown, so "Sync complete." appears only after success
        /// while online.
        /// </summary>
        internal static async Task SyncIntuitiveSpaces()
        {
            // Token for loading spinner and message.
            var loadingToken = new LoadingToken("Syncing with server...", true);
            
            if(!PrimalOfflineModeState.Enabled)
            {
                UserLog.AddMessage(loadingToken);
            }

            try
            {
                await UserAPI.SyncAvailableProjects();
                
                // With an empty project list no row is chosen, which keeps the selectors away from
                // index 0 of an empty list.
                if (AvailableProjects.List.Count > 0)
                {
                    await SelectIntuitiveSpaceMeta();
                }
            }
            catch
            {
                if (!GlobalSelector.IsSelected(GlobalSelector.LastSelectedSpace)) // Is null or something else.
                {
                    await SelectFirstSpaceMeta();
                }
                
                throw;
            }
            finally
            {
                await loadingToken.Complete();
            }
            
            if(!PrimalOfflineModeState.Enabled)
            {
                UserLog.AddMessage("Sync complete.");
            }
        }
        #endregion
    }
}
