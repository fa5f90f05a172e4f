/*
 * Records whether one designated UI Toolkit button has been clicked since it was last designated.
 */
using UnityEngine.UIElements;

namespace MelveNex.Modules.Guides
{
    internal static class RequiredEventHandling
    {
        private static Button _buttonThatRequiresClick = null;

        internal static bool RequiredButtonClicked { get; private set; } = false;

        /// <summary>
        /// Resets the flag and unsubscribes the previous button, so only the newest button can set
        /// it; the new button must not be null, since it is subscribed without a check.
        /// </summary>
        internal static void SetRequiredButtonToClick(Button button)
        {
            RequiredButtonClicked = false;
            if (_buttonThatRequiresClick != null)
                _buttonThatRequiresClick.clicked -= OnRequiredButtonClick;
            _buttonThatRequiresClick = button;
            _buttonThatRequiresClick.clicked += OnRequiredButtonClick;
        }

        private static void OnRequiredButtonClick()
        {
            RequiredButtonClicked = true;
            // Unsubscribes after the first click, so later clicks do nothing and the flag stays
            // true until the next designation.
            _buttonThatRequiresClick.clicked -= OnRequiredButtonClick;
        }
    }
}
