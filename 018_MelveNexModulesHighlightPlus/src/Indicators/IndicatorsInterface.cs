using UnityEngine;

namespace MelveNex.Modules.Indicators
{
    /// <summary>
    /// Public entry point to the indicators that point the user at an object: the selection
    /// indicator, the zoom indicator shown while the camera focuses an object, and the guide
    /// indicator on the guide's floating panel. Each follows a renderer; null hides it.
    /// </summary>
    public static class IndicatorsInterface
    {
        public static readonly IndicatorsOptions Options = new IndicatorsOptions();

        public static Renderer ZoomIndicatorTarget { get; set; }
        public static Renderer GuideIndicatorTarget { get; set; }
        public static Renderer SelectionIndicatorTarget { get; set; }
        public static bool SelectionIndicatorEnabled { get; set; }

        /// <summary>
        /// True when the selection indicator shows the arrow pointing to a target out of view,
        /// false when it shows the marker on a target in view.
        /// </summary>
        public static bool SelectionIndicatorShowsArrow { get; private set; }

        /// <summary>
        /// Picks the selection indicator's image for where its target is now: the marker when the
        /// target's centre is in front of the main camera and inside its view, the arrow otherwise.
        /// </summary>
        public static void ChangeIndicatorImage()
        {
            var target = SelectionIndicatorTarget;
            var camera = Camera.main;
            if (target == null || camera == null)
            {
                SelectionIndicatorShowsArrow = false;
                return;
            }

            var viewportPoint = camera.WorldToViewportPoint(target.bounds.center);
            var inView = viewportPoint.z > 0
                         && viewportPoint.x >= 0 && viewportPoint.x <= 1
                         && viewportPoint.y >= 0 && viewportPoint.y <= 1;
            SelectionIndicatorShowsArrow = !inView;
        }
    }
}
