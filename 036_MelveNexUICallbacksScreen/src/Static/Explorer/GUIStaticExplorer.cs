/*
 * Wires the explorer's add, delete and unload buttons after registering the 3D-object callbacks.
 * Add and delete first check the WriteRights bit in AppliedMods and log an error and stop when it
 * is clear. Every handler branches on OtherVolatileState.SelectedExplorerTab. Add acts only on
 * Space, delete opens a confirmation popup with a tab-specific action, and unload works only on
 * Local.
 */
using System;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.UI.Callbacks.Screen.Static.Inspector;
using MelveNex.UI.UIActions;
using WelveNia.Container.Advanced;
using UnityEngine;

namespace MelveNex.UI.Callbacks.Screen.Static.Explorer {
    public static class GUIStaticExplorer {
        public static void RegisterCallbacksExplorer() {
            GUIExplorer3DObjects.Register3DObjectsCallbacks();

            UIToolkitElements.AddExplorerButton.Button.clicked += async () => {
                if ((AppConfig.AppliedMods & WelveNixMods.WriteRights) == 0) {
                    Debug.LogError("Should not have been able to click this button without write rights. Returning.");
                    return;
                }

                // On Space the temp project is awaited into the explorer before editing mode is
                // entered, so the new project exists when it gets focus. Annotation, Probe and
                // Local do nothing, and any other value throws.
                switch (OtherVolatileState.SelectedExplorerTab) {
                    case ExplorerTab.Space:
                        await GUIExplorerRemoteSpaceCallbacks.AddTempNewProjectAndUpdateExplorer();

                        // focus on temp new project -> select it and enter editing mode
                        GUIInspectorRemoteSpaceMeta.EnterEditingMode();
                        break;

                    case ExplorerTab.Annotation:
                    case ExplorerTab.Probe:
                    case ExplorerTab.Local:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };

            UIToolkitElements.DeleteExplorerButton.Button.clicked += () => {
                if ((AppConfig.AppliedMods & WelveNixMods.WriteRights) == 0) {
                    Debug.LogError("Should not have been able to click this button without write rights. Returning.");
                    return;
                }

                var selectedTab = OtherVolatileState.SelectedExplorerTab;
                // Local gives an empty tab name, so its prompt reads "delete the  named ?" with
                // both blanks.
                var tabNameSingular = selectedTab switch {
                    ExplorerTab.Space => "Space",
                    ExplorerTab.Local => "",
                    ExplorerTab.Annotation => "Annotation",
                    ExplorerTab.Probe => "Probe",
                    _ => throw new ArgumentOutOfRangeException(),
                };

                selectedTab = OtherVolatileState.SelectedExplorerTab;
                // Annotation, like Local, maps to an empty name.
                var nameText = selectedTab switch {
                    ExplorerTab.Space => GlobalSelector.SelectedSpaceMeta.RemoteName,
                    ExplorerTab.Local => "",
                    ExplorerTab.Annotation => "",
                    ExplorerTab.Probe => GlobalSelector.LastSelectedProbe.Name,
                    _ => throw new ArgumentOutOfRangeException(),
                };

                // The selection is captured now, so confirming later deletes what was selected
                // when the popup opened even if the selection changes meanwhile.
                var spaceMeta = GlobalSelector.SelectedSpaceMeta;
                var probe = GlobalSelector.LastSelectedProbe;
                // Worked example: a Space whose RemoteName is "Lab" gives "Are you sure you want
                // to delete the Space named Lab? Verify its content in the Inspector."
                var text =
                    $"Are you sure you want to delete the {tabNameSingular} named {nameText}? Verify its content in the Inspector.";

                selectedTab = OtherVolatileState.SelectedExplorerTab;
                // Local and Annotation only log a warning.
                Action deleteProjectAndUpdateExplorerAction = selectedTab switch {
                    ExplorerTab.Space => () => { UIActionsSpaceMeta.DeleteSpaceOnServerAndUpdateExplorer(spaceMeta); },
                    ExplorerTab.Local => () => { Debug.LogWarning("Not implemented"); },
                    ExplorerTab.Annotation => () => { Debug.LogWarning("Not implemented"); },
                    ExplorerTab.Probe => () => { MelveNex.API.Content.Allocation.Probes.RemoveProbe(probe, true); },
                    _ => throw new ArgumentOutOfRangeException(),
                };

                // The popup object is not kept. The chosen action is handed to it with the Delete
                // and Cancel labels.
                _ = new PopupFloatingWindow("Deleting content", text, "Delete", "Cancel",
                    deleteProjectAndUpdateExplorerAction);

                // The prompt tells the user to check the Inspector, so the Inspector is opened if
                // it is closed.
                if (UIToolkitElements.InspectorPanel.IsClosed)
                    Modules.UIToolkitMelveNex.UIToolkitInterface.OpenInspector();
            };

            UIToolkitElements.ExplorerUnloadSpace.Button.clicked +=
                () => {
                    // Only Local unloads the selected space. Every other tab value throws.
                    switch (OtherVolatileState.SelectedExplorerTab) {
                        case ExplorerTab.Local:
                            UIActionsInterface.UnloadSelectedSpace();
                            break;

                        case ExplorerTab.Annotation:
                        case ExplorerTab.Probe:
                        case ExplorerTab.Space:
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                };
        }
    }
}
