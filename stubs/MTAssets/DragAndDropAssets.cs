// Stand-in for MT Assets' Drag And Drop Assets (MTAssets.DragAndDropAssets): the program names the
// namespace in a using but calls none of its types.
namespace MTAssets.DragAndDropAssets
{
    internal static class DragAndDropAssetsNamespace
    {
    }
}
