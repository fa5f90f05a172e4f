// Stand-in for Unity's UnityEngine.Gradient / GradientColorKey / GradientAlphaKey (UnityEngine.CoreModule): colour ramps.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These keys are public fields, so reading them gives the live array and editing its
        /// elements changes the gradient, unlike Unity's colorKeys and alphaKeys properties, which
        /// return a copy.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            // No limit on the key count is applied here, while Unity gradients hold at most eight
            // colour keys and eight alpha keys.
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(this.colorKeys, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(this.alphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float t)
        {
            if (colorKeys == null || colorKeys.Length == 0) return Color.white;
            if (t <= colorKeys[0].time) return colorKeys[0].color;
            for (int i = 1; i < colorKeys.Length; i++)
            {
                if (t <= colorKeys[i].time)
                {
                    if (mode == GradientMode.Fixed) return colorKeys[i].color;
                    float span = colorKeys[i].time - colorKeys[i - 1].time;
                    float f = span > 0f ? (t - colorKeys[i - 1].time) / span : 1f;
                    return Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, f);
                }
            }
            return colorKeys[colorKeys.Length - 1].color;
        }

        private float EvaluateAlpha(float t)
        {
            if (alphaKeys == null || alphaKeys.Length == 0) return 1f;
            if (t <= alphaKeys[0].time) return alphaKeys[0].alpha;
            for (int i = 1; i < alphaKeys.Length; i++)
            {
                if (t <= alphaKeys[i].time)
                {
                    if (mode == GradientMode.Fixed) return alphaKeys[i].alpha;
                    float span = alphaKeys[i].time - alphaKeys[i - 1].time;
                    float f = span > 0f ? (t - alphaKeys[i - 1].time) / span : 1f;
                    return Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, f);
                }
            }
            return alphaKeys[alphaKeys.Length - 1].alpha;
        }
    }
}
