using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Scenery;
using System.Linq;
using UnityEngine;

namespace MelveNex.API.App.Routines
{
    /// <summary>
    /// The static constructor registers a per-frame floor update the first time any member of this
    /// class is used.
    /// </summary>
    public static class Scenery
    {
        /// <summary>
        /// Puts the floor slightly below the lowest surface so the two planes don't flicker against
        /// each other.
        /// </summary>
        private const float OffsetToAvoidZFighting = 0.002f;

        static Scenery()
        {
            StaticCoroutineManager.DoEveryFrame(UpdateFloorVerticalPosition);
        }

        private static void UpdateFloorVerticalPosition()
        {
            // Windows only. Example: the lowest space bottom at -1.5 gives -1.502; with every
            // space above the origin, or none at all, it gives -0.002.
            if (AppConfig.Platform == Platform.Windows)
                FloorVerticalPosition = Mathf.Min(LowestSpaceBottom, 0f) - OffsetToAvoidZFighting;
        }

        /// <summary>
        /// float.MaxValue is prepended so Min() has a value when there are no spaces, and then the
        /// 0 clamp wins.
        /// </summary>
        private static float LowestSpaceBottom => MelveNexHierarchy.UserSpace.DownTreeSpaces.Select(space => space.BoundsMin.transform.position.y).Prepend(float.MaxValue).Min();

        /// <summary>
        /// Color theme of the scene.
        /// 
        /// This is used for material and UI.
        /// </summary>
        public static ColorTheme ColorTheme { get => SceneryInterface.ColorTheme; set => SceneryInterface.ColorTheme = value; }

        /// <summary>
        /// Background displayed by the position-tracked camera.
        /// </summary>
        public static CameraBackground CameraBackground { get => SceneryInterface.CameraBackground; set => SceneryInterface.CameraBackground = value; }


        /// <summary>
        /// Floor display below the global origin and each MelveNexSpaces.
        /// </summary>
        public static Floor Floor { get => SceneryInterface.Floor; set => SceneryInterface.Floor = value; }

        public static float FloorVerticalPosition { get => SceneryInterface.FloorVerticalPosition; set => SceneryInterface.FloorVerticalPosition = value; }
    }
}
