using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns
{
    /// <summary>
    /// The camera-mode dropdown of the top bar (free camera, orbiting, geo-located coordinates),
    /// opened from the camera-mode button. ControlModeDropdown builds its menu.
    /// </summary>
    public static class CameraModeDropdown
    {
        /// <summary>
        /// The open menu, or null while it is closed.
        /// </summary>
        public static VisualElement VisualElement => ControlModeDropdown.MenuElement;

        /// <summary>
        /// Runs once: each run would add the menu items and the button's click handler again.
        /// </summary>
        internal static void Setup()
        {
            ControlModeDropdown.Setup();
        }
    }
}
