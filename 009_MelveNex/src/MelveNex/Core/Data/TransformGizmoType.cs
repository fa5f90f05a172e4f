/*
 * Universal is 5 because an implicit value after Translate (Move, 1) would repeat Rotate's 2.
 */
namespace MelveNex.Core.Data
{
    public enum TransformGizmoType
    {
        None,
        Move,
        Rotate,
        Scale,
        Unset,
        NoGizmo = None,
        Off = None,
        Translate = Move,
        Universal = 5,
    }
}
