/*
 * ChildRenderers is 0, so an unset field means ChildRenderers, not None (2).
 */
namespace MelveNex.Core.Data
{
    public enum DefaultHighlight
    {
        ChildRenderers,
        FirstAncestorWorldInteractable,
        None,
        OnlyThis = ChildRenderers,
        WholeShelf = FirstAncestorWorldInteractable,
    }
}
