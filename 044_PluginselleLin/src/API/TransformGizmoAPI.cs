/*
 * Passes gizmo type and size straight through to the mixed-reality interface's XR transform gizmo,
 * reading the type back unchanged.
 */
using MelveNex.Core.Data;
using static Plugins.elleLin.Modules.MixedReality.MixedRealityInterface;

namespace Plugins.elleLin.API
{
    public static class TransformGizmoAPI
    {
        public static void ChangeGizmo(TransformGizmoType gizmoType)
        {
            XRTransformGizmo.Type = gizmoType;
        }

        public static TransformGizmoType GetCurrentGizmoType => XRTransformGizmo.Type;

        public static void ChangeGizmoSize(float newSize)
        {
            XRTransformGizmoSize = newSize;
        }
    }
}
