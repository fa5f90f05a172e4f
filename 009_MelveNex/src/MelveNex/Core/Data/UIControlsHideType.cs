/*
 * Hide is 0; the three aliases reuse 0, 1 and 2 in order.
 */
namespace MelveNex.Core.Data
{
    public enum UIControlsHideType
    {
        Hide,
        FlexHide,
        Deactivate,
        OnlyVisuals = Hide,
        Display = FlexHide,
        VisualsAndNavigation = Deactivate,
    }
}
