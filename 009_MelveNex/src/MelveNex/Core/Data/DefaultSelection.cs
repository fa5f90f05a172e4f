/*
 * FirstAncestor is 0, so an unset field means FirstAncestor, not None (1).
 */
namespace MelveNex.Core.Data
{
    public enum DefaultSelection
    {
        FirstAncestor,
        None
    }
}
