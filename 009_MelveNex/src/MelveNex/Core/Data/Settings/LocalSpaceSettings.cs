/*
 * Static placement settings for a loaded space, evaluated once from the platform. On XR the
 * initial offset is 2, shifted down by 1; on other platforms it is 1 with no shift.
 */
using UnityEngine;

namespace MelveNex.Core.Data.Settings
{
    public static class LocalSpaceSettings
    {
        public static PositionToLoadSpace PositionToLoadSpace;

        public static float SpaceInitialOffsetFromCamera = 
            AppConfig.Platform == Platform.XR ? 2 : 1;

        public static Vector3 SpaceSecondaryOffset =     
            AppConfig.Platform == Platform.XR ? new Vector3(0,-1,0) : Vector3.zero;
    }
}
