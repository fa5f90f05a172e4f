/*
 * Shared static slot for an opened mesh colour picker, null until something assigns it.
 */
using WelveNia;

namespace MelveNex.AppState
{
    public static class TempGUIControls
    {
        public static ColorPicker OpenedMeshColorPicker;
    }
}
