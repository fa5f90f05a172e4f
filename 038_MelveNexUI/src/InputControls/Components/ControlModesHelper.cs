/*
 * Picks one control mode per frame through a priority chain and passes it to
 * ControlModes.SetControlMode, which other input code then reads. The first condition that matches
 * wins, and the method returns at once. Update chooses the chain by platform: the XR chain runs on
 * OculusXR, and the non-XR chain runs everywhere else. Both chains end with Sketching when the
 * last selected sketch block is still selected, and otherwise with Interact.
 */
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.Modules.UIToolkitMelveNex;
using WelveNia.Advanced;
using UnityEngine;
using static MelveNex.Core.PrimalRoutines.UIToolkitUtilities;

namespace MelveNex.UI.InputControls.Components
{
    public class ControlModesHelper : MonoBehaviour
    {
        private void Update()
        {
            // Only the OculusXR platform takes the XR chain. Every other platform value falls
            // through to NonXRUpdate.
            if (AppConfig.Platform == Platform.OculusXR)
            {
                XRUpdate();
                return;
            }

            NonXRUpdate();
        }

        private static void NonXRUpdate()
        {
            // A window without focus, or a load in progress, forces View. This outranks everything
            // else, including the GUI checks.
            if (!Application.isFocused || Core.GlobalAppState.OtherVolatileState.IsLoading)
            {
                ControlModes.SetControlMode(ControlMode.View);
                return;
            }

            if (Core.GlobalAppState.UserPointingAtGUI.Any ||
                Core.GlobalAppState.OtherVolatileState.IsTextFieldFocused)
            {
                // A pointer over GUI, or a focused text field, blocks world input. The one
                // exception is runtime level design with the picked UI element inside a
                // GizmoQuickBarControl, where the gizmo still gets updates.
                ControlModes.SetControlMode(
                    RuntimeLevelDesignModule.UsingRld && UIToolkitInterface.PickedElement != null &&
                    UIToolkitInterface.PickedElement.HasAncestorOfType<GizmoQuickBarControl>()
                        ? ControlMode.BlockedByGUIButUpdateRldTransformGizmo
                        : ControlMode.BlockedByGUI);
                return;
            }

            // Hovering and dragging the transform gizmo both give it control. This check comes
            // after the GUI check, so GUI still wins when both are true.
            if (Core.GlobalAppState.UserManipulatingObjects.UserIsHoveringTransformGizmo
                || Core.GlobalAppState.UserManipulatingObjects.UserIsDraggingTransformGizmo)
            {
                ControlModes.SetControlMode(ControlMode.RldTransformGizmo);
                return;
            }

            if (Core.GlobalAppState.GlobalSelector.IsSelected(Core.GlobalAppState.GlobalSelector.LastSelectedSketchBlock))
            {
                ControlModes.SetControlMode(ControlMode.Sketching);
                return;
            }

            ControlModes.SetControlMode(ControlMode.Interact);
        }
        
        private static void XRUpdate()
        {
            if (Core.GlobalAppState.OtherVolatileState.IsLoading)
            {
                ControlModes.SetControlMode(ControlMode.View);
                return;
            }

            // In XR, pointing at mixed-reality UI gives View instead of a GUI-blocked mode. There
            // is no focus check and no gizmo mode in this chain.
            if (Core.GlobalAppState.UserPointingAtGUI.PrimaryPointerMixedRealityUI)
            {
                ControlModes.SetControlMode(ControlMode.View);
                return;
            }

            if (Core.GlobalAppState.GlobalSelector.IsSelected(Core.GlobalAppState.GlobalSelector.LastSelectedSketchBlock))
            {
                ControlModes.SetControlMode(ControlMode.Sketching);
                return;
            }

            ControlModes.SetControlMode(ControlMode.Interact);
        }
    }
}
