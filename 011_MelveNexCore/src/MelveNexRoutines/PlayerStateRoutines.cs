/*
 * Each frame, updates PlayerState's cast position and normal near the camera by raycasting from
 * the screen centre up to MaxDistanceForNearHit units. When nothing is hit, it falls back to one
 * unit in front of the camera with an upward normal.
 */
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;

namespace MelveNex.Core.MelveNexRoutines
{
    internal static class PlayerStateRoutines
    {
        private const float MaxDistanceForNearHit = 10;
        private static Camera MainCamera => Camera.main;
        private static Transform MainCameraTransform => MainCamera.transform;
        private static Vector3 DefaultPositionNearCamera => MainCameraTransform.position + MainCameraTransform.forward;
        private static Vector3 DefaultNormalNearCamera => Vector3.up;

        internal static void Setup()
        {
            StaticCoroutineManager.DoEveryFrame(UpdateCastedPositionNearCamera);
        }

        private static void UpdateCastedPositionNearCamera()
        {
            // Replaces the InvalidVector3 marker with the default values, so the state is usable
            // even on frames where the raycast below is skipped.
            if (PlayerState.CastedPositionNearCamera.Equals(PlayerState.InvalidVector3))
            {
                PlayerState.CastedPositionNearCamera = DefaultPositionNearCamera;
                PlayerState.CastedNormalNearCamera = DefaultNormalNearCamera;
            }

            // While the raycast mask includes Gemstones, the previous values are kept.
            if (OtherVolatileState.RaycastMask.HasFlag(WelveNixInteractableMask.Gemstones)) return;
            // Integer division picks the centre pixel; for example, 1920 by 1080 gives (960, 540).
            if (Physics.Raycast(MainCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0)), out var hit, MaxDistanceForNearHit))
            {
                PlayerState.CastedPositionNearCamera = hit.point;
                PlayerState.CastedNormalNearCamera = hit.normal;
            }
            else
            {
                // If didn't hit anything close to the camera, assume the position and normal are in default positions.
                PlayerState.CastedPositionNearCamera = DefaultPositionNearCamera;
                PlayerState.CastedNormalNearCamera = DefaultNormalNearCamera;
            }
        }
    }
}
