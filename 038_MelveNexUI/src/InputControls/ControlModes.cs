using MelveNex.Modules.RuntimeLevelDesign;

namespace MelveNex.UI.InputControls
{
    /// <summary>
    /// The control mode the world input is in. ControlModesHelper sets it every frame from what the
    /// user points at and has selected; the sketching and gizmo behaviours read it.
    /// </summary>
    internal static class ControlModes
    {
        internal static ControlMode ControlMode { get; private set; } = ControlMode.None;

        /// <summary>
        /// Sets the mode. The RLD transform gizmo keeps updating only in the modes that let the user
        /// reach it: Interact, RldTransformGizmo and BlockedByGUIButUpdateRldTransformGizmo.
        /// </summary>
        internal static void SetControlMode(ControlMode controlMode)
        {
            if (controlMode == ControlMode)
            {
                return;
            }

            ControlMode = controlMode;
            RuntimeLevelDesignModule.TransformGizmoUpdateEnabled =
                controlMode == ControlMode.Interact ||
                controlMode == ControlMode.RldTransformGizmo ||
                controlMode == ControlMode.BlockedByGUIButUpdateRldTransformGizmo;
        }
    }
}
