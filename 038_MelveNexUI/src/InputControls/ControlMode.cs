/*
 * Control modes. ControlModesHelper assigns every value here except None and GeoModeling.
 */
namespace MelveNex.UI.InputControls
{
    internal enum ControlMode
    {
        None = 0,
        BlockedByGUI = 1,
        BlockedByGUIButUpdateRldTransformGizmo = 2,
        View = 3,
        RldTransformGizmo = 4,
        Interact = 5,
        Sketching = 6,
        GeoModeling = 7,
    }
}
