/*
 * Wires the static inspector panel for the selected remote space: view and edit modes, saving
 * metadata, sharing, the offline toggle, extents, the thumbnail, and three list views (data
 * addresses, subspaces and users with access). RegisterSpaceMetaInspectorCallbacks is the entry
 * point. It hooks button clicks and starts schedulers that poll GlobalSelector.SelectedSpaceMeta
 * and LoadedSpaces to refresh labels and button visibility. Most handlers read the current
 * selection when they run rather than when they are registered, so one set of callbacks serves
 * whichever space is selected. ControlsState.OnEditMode is the shared flag: EnterEditingMode and
 * CancelEditingMode toggle it, extent edits are ignored while it is false, and permission
 * dropdowns are enabled or disabled from it when rows are bound.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.Content;
using MelveNex.API.Content.Allocation;
using MelveNex.API.Content.Server;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions;
using MelveNex.Core.Helpers;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Core.PrimalAppState;
using MelveNex.UI.UIActions;
using MelveNex.UI.UIActions.Dynamic.Explorer;
using WelveNia;
using WelveNia.Container.Advanced;
using WelveNia.InputControls;
using WelveNia.InputControls.Buttons;
using WelveNia.InputControls.TextFields;
using UnityEngine;
using UnityEngine.UIElements;
using AvailableProjectItem = MelveNex.Core.Data.RemoteContent.AvailableProjectItem;

#endregion

namespace MelveNex.UI.Callbacks.Screen.Static.Inspector
{
    /// <summary>
    ///     Controls the "SpaceMetaData" inspector - when user clicks on the EDIT button, binds the ui elements to the current
    ///     space meta or its server.
    /// </summary>
    public static class GUIInspectorRemoteSpaceMeta
    {
        /// <summary>
        /// Poll interval in milliseconds for the owner field and the add-space label schedulers;
        /// the load/unload button poller uses its own 200 ms interval.
        /// </summary>
        private const int SCHEDULE_TIMER = 50;

        /// <summary>
        /// Row template loaded once for the class; both the available-data list and the subspaces
        /// list instantiate it and look up its "available-data-del" button and
        /// "available-data-label" label by name.
        /// </summary>
        private static VisualTreeAsset _availableDataItem = MelveNexLoader.Addressable<VisualTreeAsset>(
            "available-data-item.uxml");


        /// <summary>
        /// Meant to run once, because each call adds another set of click handlers and schedulers,
        /// and a repeated call would make every button act more than once.
        /// </summary>
        internal static void RegisterSpaceMetaInspectorCallbacks()
        {
            // Sets the view-mode state first: default buttons shown, edit buttons hidden and
            // metadata fields not pickable.
            CallbackSpaceMetaInspector();
            UIToolkitElements.ProjectAcceptChanges.Button.clicked += async () => { await OnSaveProject(); };

            // The getters are passed as lambdas, not as values, so the binding receives a delegate
            // it can read again rather than a single snapshot taken here.
            UIToolkitElements.ProjectName.BindToStaticProperty(() =>
                InspectorControls.SelectedSpaceMetaDataName
            );

            UIToolkitElements.ProjectAttribution.BindToStaticProperty(() =>
                InspectorControls.SelectedSpaceMetaDataProjectAttribution
            );

            // "value" is not properly updated, so we do it manually in a scheduler
            UIToolkitElements.ProjectOwner.isAlwaysReadOnly = true;

            // Every 50 ms the owner field is overwritten from the selection; it is made read-only
            // above so typing cannot compete with the poll.
            UIToolkitElements.ProjectOwner.schedule.Execute(UpdateOwnerFieldFromSelectedProjectMetaData)
                .Every(SCHEDULE_TIMER);

            RegisterExtentActions();

            // The three list views get itemsSource, makeItem and bindItem here; their contents
            // come from GlobalUIToolKitList collections that these bindings do not fill.
            BindAvailableDataList();

            BindUsersWithAccessList();

            BindSubSpacesList(UIToolkitElements.SubspacesList);

            UIToolkitElements.AddThumbnailButton.Button.clicked += CallbackAddThumbnail;

            // Register the callback for the toggle value change
            UIToolkitElements.ProjectAvailableOfflineToggle.RegisterValueChangedCallback(
                OnProjectAvailableOfflineToggleValueChanged);

            RegisterShareSpacePanelCallbacks();
        }


        /// <summary>
        /// The click handler checks the typed address with EmailValidator before any request; an
        /// invalid address only sets an error help state and stays in the field so it can be
        /// corrected.
        /// </summary>
        private static void RegisterShareSpacePanelCallbacks()
        {
            var emailTextField = UIToolkitElements.ShareSpaceTextField;

            UIToolkitElements.ShareSpaceButton.Button.clicked += async () =>
            {
                var email = emailTextField.value;

                if (!EmailValidator.IsValidEmail(email))
                {
                    emailTextField.SetHelpState(HelpState.ERROR, "Invalid email address " + email);
                    return;
                }

                // The address is already held in the local email variable, so clearing the field
                // does not affect the messages below; Task.Yield lets the rest of the handler
                // continue after the click callback has returned.
                emailTextField.value = "";
                await Task.Yield();

                emailTextField.SetHelpState(HelpState.WELVENIX, "Sharing space with " + email);
                try
                {
                    // Only HttpRequestException is caught: a message containing "space is already
                    // shared" gives a specific notice without logging, and any other request
                    // failure gets a generic notice and the exception is logged.
                    await UserAPI.ShareSelectedSpaceWithUser(email);
                    emailTextField.SetHelpState(HelpState.SUCCESS, $"Space Shared with {email}!");
                }
                catch (System.Net.Http.HttpRequestException e)
                {
                    if (e.Message.Contains("space is already shared"))
                    {
                        emailTextField.SetHelpState(HelpState.ERROR, "Space is already shared with " + email);
                        return;
                    }

                    emailTextField.SetHelpState(HelpState.ERROR, "Bad request. Failed to share space with " + email);
                    Debug.LogException(e);
                }
            };
        }

        /// <summary>
        /// When nothing is selected the field keeps the owner it last showed.
        /// </summary>
        private static void UpdateOwnerFieldFromSelectedProjectMetaData()
        {
            if (GlobalSelector.SelectedSpaceMeta != null)
            {
                UIToolkitElements.ProjectOwner.value =
                    GlobalSelector.SelectedSpaceMeta.AvailableProjectItem.CurrentOwnerEmail;
            }
        }

        /// <summary>
        /// Extents are six floats interleaved per axis: minX, maxX, minY, maxY, minZ, maxZ. Min
        /// fields therefore map X, Y, Z to indices 0, 2, 4 and max fields to 1, 3, 5; typing in the
        /// max Y field writes index 3.
        /// </summary>
        private static void RegisterExtentActions()
        {
            UIToolkitElements.MinExtent.XYZFields.ForEach((TextField textFieldInner) =>
            {
                return textFieldInner.RegisterValueChangedCallback(evt => { OnExtentFieldChanged(evt, textFieldInner, new[] { 0, 2, 4 }); });
            });

            UIToolkitElements.MaxExtent.XYZFields.ForEach((TextField textFieldInner) =>
            {
                return textFieldInner.RegisterValueChangedCallback((ChangeEvent<string> evt) =>
                {
                    OnExtentFieldChanged(evt, textFieldInner, new[] { 1, 3, 5 });
                });
            });

            // With no selection or no server extent, the min getter falls back to (0,0,0) and the
            // max getter below to (1,1,1); both are handed over as delegates rather than evaluated
            // here.
            Vector3 GetLastSelectedProjectMinExtent()
            {
                var extent = GlobalSelector.SelectedSpaceMeta?.SpaceExtent.ServerExtent;
                return extent != null ? new Vector3(extent[0], extent[2], extent[4]) : Vector3.zero;
            }

            Vector3 GetLastSelectedProjectMaxExtent()
            {
                var extent = GlobalSelector.SelectedSpaceMeta?.SpaceExtent.ServerExtent;
                return extent != null ? new Vector3(extent[1], extent[3], extent[5]) : Vector3.one;
            }

            UIToolkitElements.MinExtent.UpdateTextFieldsFromVector3(GetLastSelectedProjectMinExtent);
            UIToolkitElements.MaxExtent.UpdateTextFieldsFromVector3(GetLastSelectedProjectMaxExtent);

            UIToolkitElements.RecalculateExtentFromContents.Button.clicked +=
                RecalculateExtentFromContents;
        }


        /// <summary>
        /// spaceMeta is captured before the await, so the message and the toggle reset refer to the
        /// space that was toggled even if the selection changes during the await.
        /// </summary>
        private static async void OnProjectAvailableOfflineToggleValueChanged(ChangeEvent<bool> changeEvent)
        {
            var spaceMeta = GlobalSelector.SelectedSpaceMeta;
            if (changeEvent.newValue)
            {
                try
                {
                    await UIActionsOfflineMode.MakeSpaceAvailableOffline(spaceMeta);
                }
                catch (SpaceIsAlreadyLoadedException)
                {
                    UserLog.AddMessage("Space " + spaceMeta.SpaceId +
                                       " must be unloaded before making it available offline.");
                    // Assigning value rather than calling SetValueWithoutNotify raises another
                    // change event with newValue false, which runs the else branch and calls
                    // MakeSpaceUnavailableOffline for the same space.
                    UIToolkitElements.ProjectAvailableOfflineToggle.value = false;
                }
            }
            else
            {
                UIActionsOfflineMode.MakeSpaceUnavailableOffline(spaceMeta);
            }
        }


        /// <summary>
        /// Permissions are processed before the metadata push, and edit mode ends only when both
        /// succeed; on any exception the message goes to the user log and the inspector stays in
        /// edit mode, so the save can be tried again.
        /// </summary>
        internal static async Task OnSaveProject()
        {
            var spaceMeta = GlobalSelector.SelectedSpaceMeta;
            try
            {
                await UserAPI.ProcessPermissions(spaceMeta);


                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(spaceMeta);

                CancelEditingMode();
            }
            catch (Exception e)
            {
                UserLog.AddMessage(e.Message);
            }
        }

        /// <summary>
        /// Registers the view-mode controls (load, unload, edit, cancel, duplicate and
        /// add-to-parent) plus two pollers that keep button visibility and the add-space label
        /// current.
        /// </summary>
        private static void CallbackSpaceMetaInspector()
        {
            UIToolkitElements.ProjectsMetaButtonsDefault.style.display = DisplayStyle.Flex;
            UIToolkitElements.ProjectsMetaButtonsEdit.style.display = DisplayStyle.None;

            // Fields start non-pickable so the panel is read-only until EnterEditingMode switches
            // picking back to Position.
            GUIUtilFunctions.FindAllTextFieldsAndButtonsAndSetPickingMode(UIToolkitElements.ProjectMetadata,
                PickingMode.Ignore);
            UIToolkitElements.LoadSpaceButton.Button.clicked += () =>
            {
                UIActionsInterface.LoadSpace(GlobalSelector.SelectedSpaceMeta);
            };

            UIToolkitElements.MetaUnloadSpaceButton.Button.clicked += () =>
            {
                UIActionsInterface.UnloadSpace(GlobalSelector.SelectedSpaceMeta);
            };

            // Every 200 ms shows exactly one of load or unload for the selected space. Load is
            // enabled when ALL_PERMISSION is set, otherwise only when no space is loading and none
            // is loaded, so without that flag only one space can be opened at a time.
            UIToolkitElements.LoadSpaceQuickbarPanel.schedule.Execute(() =>
                {
                    var spaceMeta = GlobalSelector.SelectedSpaceMeta;
                    if (spaceMeta == null) return;

                    var isLoaded = LoadedSpaces.IsLoaded(spaceMeta);

                    UIToolkitElements.LoadSpaceButton.style.display = !isLoaded
                        ? DisplayStyle.Flex
                        : DisplayStyle.None;
                    UIToolkitElements.MetaUnloadSpaceButton.style.display =
                        isLoaded ? DisplayStyle.Flex : DisplayStyle.None;

                    GUIUtilFunctions.SetButtonEnabled(UIToolkitElements.LoadSpaceButton.Button, AppConfig.AppliedMods.HasFlag(
                        WelveNixMods.ALL_PERMISSION) || (!LoadedSpaces.CurrentlyLoadingAnySpace &&
                                                            !LoadedSpaces.AnySpaceIsLoaded));
                })
                .Every(200);

            UIToolkitElements.EditProjectDataButton.clicked += () => { EnterEditingMode(); };

            UIToolkitElements.CancelEditProjectData.clicked += async () =>
            {
                // Whether the placeholder new space is selected is captured before it is taken out
                // of the available list.
                bool newSpaceSelected = GlobalSelector.IsSelected(UserAPI.TempNewSpaceMetaData);
                UserAPI.RemoveTempNewSpaceFromAvailableList();
                // The selection leaves the cancelled space before edit mode (which pauses the syncs) ends,
                // then goes back to a listed space, so no sync asks the server for the cancelled one.
                if (newSpaceSelected) await SelectionAPI.ResetSelection();
                CancelEditingMode();
                // Selects the first listed space only when the cancelled one was selected and at
                // least one space remains; with an empty list the selection stays reset.
                if (newSpaceSelected && AvailableProjects.List.Count > 0)
                    await Explorer.GUIExplorerRemoteSpaceCallbacks.SetSpaceMetaListSelection(0);
            };

            UIToolkitElements.DuplicateSpaceButton.Button.clicked += Workspace.CloneSelectedSpace;

            // The add-to-parent buttons start hidden, and the label poller below returns early
            // while they are hidden or no parent is chosen.
            UIToolkitElements.ProjectsMetaButtonsSubspaces.style.display = DisplayStyle.None;

            UIToolkitElements.AddSpaceLabel.schedule.Execute(() =>
                {
                    if (UIToolkitElements.ProjectsMetaButtonsSubspaces.style.display == DisplayStyle.None) return;

                    if (GUIDynamicExplorer.SelectedParentSpace == null) return;

                    var spaceMeta = GlobalSelector.SelectedSpaceMeta;
                    var parentSpace = GUIDynamicExplorer.SelectedParentSpace.Name;

                    UIToolkitElements.AddSpaceLabel.text = $"Add {spaceMeta.RemoteName} space to {parentSpace}";
                })
                .Every(SCHEDULE_TIMER);

            UIToolkitElements.CancelEditSpace.clicked += CancelSpaceEditingMode;

            // The child id is added to the parent's metadata and that push is awaited before the
            // selected space is loaded under the parent.
            UIToolkitElements.AcceptAddSpace.clicked += async () =>
            {
                var selectedProjectMetaData = GlobalSelector.SelectedSpaceMeta;
                var parentSpace = GUIDynamicExplorer.SelectedParentSpace;

                // add piece to subspaces of its meta
                parentSpace.MetaData.Addresses.ChildrenSpacesId.Add(selectedProjectMetaData.SpaceId);

                await UserAPI.PushAvailableSpacesListAndSpaceMetaToServer(parentSpace.MetaData);

                await UIActionsInterface.LoadSpace(selectedProjectMetaData, parentSpace);
            };
        }


        /// <summary>
        /// Requires the TURN_USER_TO_ADMIN mod flag; without it the user gets a message and nothing
        /// changes, so OnEditMode stays false.
        /// </summary>
        internal static void EnterEditingMode()
        {
            if (!AppConfig.AppliedMods.HasFlag(WelveNixMods.TURN_USER_TO_ADMIN))
            {
                UserLog.AddMessage(
                    "You must be an admin of the space to edit its meta data.");
                return;
            }

            UIToolkitElements.ProjectMetadata.RemoveFromClassList("tn-input-fields-inactive");
            GUIUtilFunctions.FindAllTextFieldsAndButtonsAndSetPickingMode(UIToolkitElements.ProjectMetadata,
                PickingMode.Position);
            WelveNixVisualElement.OpenWithoutTransition(UIToolkitElements.ProjectsMetaButtonsEdit);
            // Set before the rebuild below, because BindUserWithAccessItem reads this flag to
            // enable the permission dropdowns.
            ControlsState.OnEditMode = true;

            // the space might have shared permissions - so rebuild list
            UIToolkitElements.UsersWithAccessList.Rebuild();
        }


        internal static void EnterSpaceEditingMode()
        {
        }

        /// <summary>
        /// Only switches the button bar back to the default set; unlike CancelEditingMode it leaves
        /// OnEditMode, the picking mode and the inactive style class as they are.
        /// </summary>
        private static void CancelSpaceEditingMode()
        {
            WelveNixVisualElement.OpenWithoutTransition(UIToolkitElements.ProjectsMetaButtonsDefault);
        }

        /// <summary>
        /// The order matches EnterEditingMode in reverse. The list is rebuilt after OnEditMode is
        /// cleared, and BindUserWithAccessItem reads the flag at bind time.
        /// </summary>
        internal static void CancelEditingMode()
        {
            UIToolkitElements.ProjectMetadata.AddToClassList("tn-input-fields-inactive");
            GUIUtilFunctions.FindAllTextFieldsAndButtonsAndSetPickingMode(UIToolkitElements.ProjectMetadata,
                PickingMode.Ignore);
            WelveNixVisualElement.OpenWithoutTransition(UIToolkitElements.ProjectsMetaButtonsDefault);

            ControlsState.OnEditMode = false;
            UIToolkitElements.UsersWithAccessList.Rebuild();
        }


        private static void BindAvailableDataList()
        {
            var listView = UIToolkitElements.AvailableDataListView;
            listView.itemsSource = GlobalUIToolKitList.AvailableDataList;


            listView.bindItem = BindItem;
            listView.makeItem = MakeItem;

            // The label text is read when the button is clicked, so after a row is rebound to
            // another index, the dialog and the deletion use the address that row shows now.
            VisualElement MakeItem()
            {
                var itemVisualTree = _availableDataItem.Instantiate();
                var deleteButton = itemVisualTree.Q<IconButtonWithLabel>("available-data-del").Button;
                var availableDataLabel = itemVisualTree.Q<Label>("available-data-label");

                deleteButton.clicked += () =>
                {
                    new PopupFloatingWindow
                    (
                        "Deleting data",
                        "Are you sure you want to delete " + availableDataLabel.text + " data from the " +
                        GlobalSelector.SelectedSpaceMeta.RemoteName + " space?",
                        "Delete", "Cancel", () =>
                        {
                            // The selection is read when the popup callback runs, not when the row
                            // was created.
                            DeleteAvailableData(GlobalSelector.SelectedSpaceMeta, availableDataLabel.text);
                        }
                    );
                };

                return itemVisualTree;
            }

            void BindItem(VisualElement x, int i)
            {
                x.Q<Label>("available-data-label").text = GlobalUIToolKitList.AvailableDataList[i];
            }
        }


        /// <summary>
        /// Removes the address from both the metadata and the list behind the view, posts the
        /// metadata with the EDIT_SUBSPACES flag (the call is not awaited here), then refreshes the
        /// rows so the entry disappears.
        /// </summary>
        internal static void DeleteAvailableData(SpaceMetaData spaceMetaData, string dataAddress)
        {
            spaceMetaData.Addresses.DataAddresses.Remove(dataAddress);
            GlobalUIToolKitList.AvailableDataList.Remove(dataAddress);
            UserAPI.PostProjectMetaData(spaceMetaData, WelveNixMods.EDIT_SUBSPACES);

            UIToolkitElements.AvailableDataListView.RefreshItems();
            Debug.Log(dataAddress);
        }


        private static void BindSubSpacesList(ListView listView)
        {
            var spacesList = GlobalUIToolKitList.SubspacesList;
            listView.itemsSource = spacesList;

            listView.bindItem = BindItem;

            listView.makeItem = () =>
            {
                var itemVisualTree = _availableDataItem.Instantiate();
                var deleteButton = itemVisualTree.Q<IconButtonWithLabel>("available-data-del").Button;
                var spaceText = itemVisualTree.Q<Label>("available-data-label");

                // Deletion only goes ahead when the list's selected item has the same name as this
                // row's label, so a delete button on one row cannot remove a different, selected
                // item.
                deleteButton.clicked += async () =>
                {
                    var parentSpaceMetaData = GlobalSelector.SelectedSpaceMeta;
                    var selectedAvailableProjectItem = (AvailableProjectItem)listView.selectedItem;
                    if (selectedAvailableProjectItem == null ||
                        selectedAvailableProjectItem.Name != spaceText.text)
                    {
                        UserLog.AddMessage("For safety, first select the item to be removed.");
                        return;
                    }

                    // delete item from subspaces list
                    parentSpaceMetaData.Addresses.ChildrenSpacesId.Remove(selectedAvailableProjectItem.SpaceId);
                    GlobalUIToolKitList.SubspacesList.Remove(selectedAvailableProjectItem);

                    UserAPI.PostProjectMetaData(parentSpaceMetaData, WelveNixMods.EDIT_SUBSPACES);
                    listView.Rebuild();

                    // Only the first loaded down-tree space with the removed id is unloaded; the
                    // loop breaks after one yield.
                    var loadedSpaces = MelveNexHierarchy.UserSpace.DownTreeSpaces;
                    foreach (var spaceContent in loadedSpaces)
                    {
                        if (spaceContent.SpaceId != selectedAvailableProjectItem.SpaceId)
                            continue;

                        Workspace.UnloadSpace(spaceContent);
                        await Task.Yield();
                        break;
                    }

                    Debug.Log(spaceText.text);
                };

                return itemVisualTree;
            };

            void BindItem(VisualElement e, int @if)
            {
                e.Q<Label>("available-data-label").text =
                    GlobalUIToolKitList.SubspacesList[@if].Name;
            }
        }

        /// <summary>
        /// The screenshot is set as the preview background, and the returned texture is encoded to
        /// PNG for upload. The local thumbnail is set before the server push, and the explorer list
        /// is rebuilt once the push completes so its rows are bound again.
        /// </summary>
        private static async void CallbackAddThumbnail()
        {
            var tex = CameraUtilities.TakeScreenshotAndSetBackgroundImage(UIToolkitElements.ProjectThumbnail);
            var val = tex.EncodeToPNG();


            var availableProject = AvailableProjects.FirstWithIdOrNull(GlobalSelector.SelectedSpaceMeta.SpaceId);
            SpaceThumbnails.SetThumbnail(availableProject, tex);

            await ServerActionsAPI.PushSpaceThumbnailToServer(ImageType.SpaceMetaThumbnail, val,
                availableProject);

            UIToolkitElements.ExplorerAvailableProjectsList.Rebuild();
        }

        /// <summary>
        /// itemsSource is assigned after makeItem and bindItem, and bindItem passes this ListView
        /// so the row binder can read entries back through its itemsSource.
        /// </summary>
        private static void BindUsersWithAccessList()
        {
            var listView = UIToolkitElements.UsersWithAccessList;
            listView.makeItem = MakeUserWithAccessItem;

            listView.bindItem = (e, i) => { BindUserWithAccessItem(e, i, listView); };

            listView.itemsSource = GlobalUIToolKitList.UsersWithAccessList;
        }


        /// <summary>
        /// The label is added before the dropdown, so e.Q&lt;Label&gt;() in BindUserWithAccessItem
        /// finds it ahead of any label inside the dropdown; the 180-wide dropdown is pinned
        /// absolutely to the right edge of the growing row.
        /// </summary>
        private static VisualElement MakeUserWithAccessItem()
        {
            VisualElement container = new()
            {
                style =
                {
                    flexDirection = FlexDirection.Row,
                    alignItems = Align.Center, // Align children on the cross axis (vertical)
                    flexGrow = 1 // Allow the container to grow to fill available space
                }
            };

            var labelElement = new Label
            {
                style =
                {
                    unityTextAlign = TextAnchor.MiddleLeft
                }
            };

            var dropdown = new DropdownSelectorControl
            {
                style =
                {
                    width = 180
                }
            };

            container.Add(labelElement);
            container.Add(dropdown);

            dropdown.style.position = Position.Absolute;
            dropdown.style.right = 0;

            return container;
        }

        /// <summary>
        /// The current permission is shown with SetValueWithoutNotify, so binding or rebinding a
        /// row does not run OnValueChanged; only picks made by the user do.
        /// </summary>
        private static void BindUserWithAccessItem(VisualElement e, int i,
            ListView listView)
        {
            var item =
                (SpacePermissionsClass)listView.itemsSource[i];
            var userLabel = e.Q<Label>();
            var dropdownSelector = e.Q<DropdownSelectorControl>();
            var dropdownField = dropdownSelector._dropdownField;

            SetDropdownChoices(dropdownField);

            dropdownField.SetValueWithoutNotify(item.Permissions.ToString());

            // The callback is added once per row and reads the index stored at the latest binding.
            var alreadyRegistered = dropdownSelector.userData is int;
            dropdownSelector.userData = i;
            if (!alreadyRegistered)
                dropdownSelector.RegisterValueChangedCallback((evt) =>
                {
                    OnValueChanged(evt, (int)dropdownSelector.userData, listView);
                });

            // Enabled state is taken from OnEditMode at bind time, which is why entering and
            // leaving edit mode both rebuild this list.
            if (ControlsState.OnEditMode)
                dropdownSelector.Enable();
            else
                dropdownSelector.Disable();

            userLabel.text = item.SharedWith;
        }

        /// <summary>
        /// i is the index stored at the row's latest binding; if the old and new text are
        /// identical, the method returns without changes.
        /// </summary>
        private static void OnValueChanged(ChangeEvent<string> evt, int i, ListView listView)
        {
            var spacePermissionClass = (SpacePermissionsClass)listView.itemsSource[i];
            string nextString = evt.newValue;
            var previousString = evt.previousValue;

            if (nextString == previousString)
                return;


            // The colour tags added by SetDropdownChoices are stripped so the names parse back to
            // enum values; "<color=" + RedHex + ">Revoke</color>" becomes "Revoke".
            nextString = nextString.Replace("<color=" + WelveNixColors.RedHex + ">", "");
            nextString = nextString.Replace("<color=" + WelveNixColors.YellowHex + ">", "");
            nextString = nextString.Replace("</color>", "");

            var parseResult =
                Enum.TryParse<SpacePermissionsClass.PermissionsEnum>(nextString, out var dropPermission);

            // A mismatch between the list entry and the selected space's permission at the same
            // index is only logged; the parsed permission is still written to the list entry.
            if (!ReferenceEquals(spacePermissionClass,
                    GlobalSelector.SelectedSpaceMeta.AvailableProjectItem.SpacePermissions[i]))
            {
                var s =
                    $"Reference is not right. {spacePermissionClass} != {GlobalSelector.SelectedSpaceMeta.AvailableProjectItem.SpacePermissions[i]}";
                Debug.LogError(s);
            }

            if (parseResult)
            {
                spacePermissionClass.Permissions = dropPermission;
            }
            else
            {
                Debug.LogError("Could not parse permission");
            }
        }

        /// <summary>
        /// Choices are all enum names, with Revoke wrapped in a red colour tag and Owner in a
        /// yellow one; both names must exist in the enum, since IndexOf returns -1 otherwise and
        /// the indexer throws.
        /// </summary>
        private static void SetDropdownChoices(DropdownField _dropdownField)
        {
            var permissions = System.Enum.GetNames(typeof(SpacePermissionsClass.PermissionsEnum)).ToList();

            int revokeIndex = permissions.IndexOf("Revoke");
            permissions[revokeIndex] = "<color=" + WelveNixColors.RedHex + ">" + permissions[revokeIndex] + "</color>";

            int ownerIndex = permissions.IndexOf("Owner");
            permissions[ownerIndex] = "<color=" + WelveNixColors.YellowHex + ">" + permissions[ownerIndex] + "</color>";

            _dropdownField.choices = permissions;
        }

        /// <summary>
        /// Works only on a loaded space: the id is looked up in the user space's down-tree
        /// contents, and a missing entry gives null, so the user gets a message instead of a
        /// recalculation.
        /// </summary>
        internal static async void RecalculateExtentFromContents()
        {
            var id = GlobalSelector.SelectedSpaceMeta.SpaceId;
            var spaceContent = (MelveNexSpace)MelveNexHierarchy
                .UserSpace.DownTreeContents.GetValueOrDefault(id);
            if (spaceContent == null)
            {
                UserLog.AddMessage("Space must be loaded to recalculate extent");
                return;
            }


            await Projects.CalculateProjectExtentAndReload(spaceContent);
        }


        /// <summary>
        /// Edits are ignored unless OnEditMode is set. The field's label picks the slot: a max
        /// field labelled "Z" maps through {1,3,5} to index 5, and any label other than X, Y or Z
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        internal static void OnExtentFieldChanged(ChangeEvent<string> evt, TextField textFieldInner, int[] xyzMap)
        {
            if (!ControlsState.OnEditMode)
                return;

            var newVector3Value = evt.newValue;
            var extentAttributeMap = textFieldInner.label switch
            {
                "X" => xyzMap[0],
                "Y" => xyzMap[1],
                "Z" => xyzMap[2],
                _ => throw new ArgumentOutOfRangeException()
            };

            Projects.SetExtentItem(GlobalSelector.SelectedSpaceMeta, extentAttributeMap,
                newVector3Value);
        }
    }
}
