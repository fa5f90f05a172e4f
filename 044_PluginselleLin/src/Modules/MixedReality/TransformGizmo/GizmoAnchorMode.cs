/*
 * Lists what the transform gizmo can follow: camera or left controller.
 */
namespace Plugins.elleLin.Modules.MixedReality.TransformGizmo
{
    public enum GizmoAnchorMode
    {
        Camera,
        LeftController
    }
}
