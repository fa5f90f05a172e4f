/*
 * World is 0, the mode of a field that is never set.
 */
namespace MelveNex.Core.Data.Settings
{
    public enum FloorAnchorMode
    {
        World,
        SelectedSpace,
        LowestSpace,
        MinOfWorldAndLowestSpace
    }
}
