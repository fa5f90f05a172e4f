#if MULTIPLAYER_ENABLED
using Unity.Netcode;
using UnityEngine;

namespace MelveNex.Modules.Multiplayer
{
    internal class BufferedLinearInterpolatorFloat : BufferedLinearInterpolator<float> {
        protected override float InterpolateUnclamped(float start, float end, float time) {
            return Mathf.LerpUnclamped(start, end, time);
        }

        protected override float Interpolate(float start, float end, float time) {
            return Mathf.Lerp(start, end, time);
        }
    }
}
#endif
