/*
 * ThisGameObject is 0, so an unset field targets this GameObject, not None (2).
 */
namespace MelveNex.Core.Data
{
    public enum DefaultManipulatorTarget
    {
        ThisGameObject,
        FirstParentContent,
        None
    }
}
