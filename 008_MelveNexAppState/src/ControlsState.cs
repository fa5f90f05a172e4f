/*
 * Holds the edit-mode flag and passes through the focus status of the level-design focus module.
 */
using MelveNex.Modules.RuntimeLevelDesign;

namespace MelveNex.AppState
{
    public static class ControlsState
    {
        public static bool OnEditMode = false;
        public static bool IsDoingFocus => RuntimeLevelDesignModuleFocus.IsDoingFocus;
    }
}
