using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    /// <summary>
    /// Fades a model out by dithering as the camera comes nearer than a distance. An override of
    /// zero or more replaces the distance (used to fade a view out); -1 turns the override off.
    /// </summary>
    public class DitherWithDistance : MonoBehaviour
    {
        public float distance = 1f;
        public float minDistance;
        public float overrideDistance = -1f;

        /// <summary>
        /// The distance in force now.
        /// </summary>
        public float EffectiveDistance => overrideDistance >= 0 ? overrideDistance : distance;
    }
}
