#if MULTIPLAYER_ENABLED
using Unity.Netcode;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer
{
    internal class BufferedLinearInterpolatorQuaternion : BufferedLinearInterpolator<Quaternion> {
        protected override Quaternion InterpolateUnclamped(Quaternion start, Quaternion end, float time) {
            return Quaternion.SlerpUnclamped(start, end, time);
        }

        protected override Quaternion Interpolate(Quaternion start, Quaternion end, float time) {
            return Quaternion.SlerpUnclamped(start, end, time);
        }
    }
}
#endif
