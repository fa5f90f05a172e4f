using UnityEngine.UIElements;

namespace WelveNia.Container
{
    public partial class FloatingWindow1
    {
        bool _isMaximized;

        /// <summary>
        /// Toggles between filling the parent and the normal 700 by 600 limits. Maximizing drops
        /// the drag offset so the window sits in its parent; the inner container follows the
        /// window's limits as in the constructor.
        /// </summary>
        void MaximizeWindow()
        {
            _isMaximized = !_isMaximized;
            style.maxWidth = _isMaximized ? new StyleLength(Length.Percent(100)) : 700;
            style.maxHeight = _isMaximized ? new StyleLength(Length.Percent(100)) : 600;
            if (_isMaximized)
                style.translate = new StyleTranslate(StyleKeyword.Null);

            var windowContainer = this.Q<VisualElement>("window-container");
            windowContainer.style.maxWidth = style.maxWidth;
            windowContainer.style.maxHeight = style.maxHeight;
        }
    }
}
