using MelveNex.Core.GlobalAppState;


namespace MelveNex.Core.GlobalAppState
{
  public static class UserManipulatingObjects
  {
    /// <summary>
    /// A counter, not a flag, so overlapping manipulations each increment it and must each
    /// decrement it; the user counts as manipulating while it stays above zero.
    /// </summary>
    public static int ManipulatingCount = 0;
    /// <summary> Has the user's pointing device hovered over the XR transform gizmo. </summary>
    public static bool UserIsHoveringTransformGizmo = false;
    /// <summary> Is the user currently dragging the XR transform gizmo to scale, translate or rotate a project item. </summary>
    public static bool UserIsDraggingTransformGizmo = false;

    /// <summary> The user has pointed at the XR transform gizmo or is dragging it, or is dragging a MR GUI panel in edit mode. </summary>
    public static bool UserIsManipulatingObject => ManipulatingCount > 0;

    /// <summary> The user is able to see and manipulate the XR gizmo. </summary>
    public static bool XRTransformGizmoActive => !XRTransformGizmoTypeIsNone && GlobalSelector.SelectedContent != null;

    /// <summary> The current XR transform gizmo type is "None". </summary>
    public static bool XRTransformGizmoTypeIsNone = false;
  }
}
