/*
 * Names where inspector controls can be placed: main frame or quick bar.
 */
namespace MelveNex.Modules.UIToolkitMelveNex
{
    internal enum InspectorControlsLocation
    {
        MainFrame,
        QuickBar
    }
}
