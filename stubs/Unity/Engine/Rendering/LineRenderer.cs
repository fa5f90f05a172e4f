// Stand-in for Unity's UnityEngine.LineRenderer / TrailRenderer / SpriteRenderer (UnityEngine.CoreModule): points,
// widths, colours and sprites kept; nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = Array.Empty<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(value, 0));
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, n);
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        /// <summary>
        /// This does nothing; Unity removes points that lie within tolerance of the simplified
        /// line.
        /// </summary>
        public void Simplify(float tolerance) { }

        public void BakeMesh(Mesh mesh, bool useTransform = false) => BakeMesh(mesh, null, useTransform);

        /// <summary>
        /// The raw points are written as a line strip, and camera, useTransform and the widths are
        /// ignored; Unity bakes the width-expanded triangle mesh of the drawn line.
        /// </summary>
        public void BakeMesh(Mesh mesh, Camera camera, bool useTransform = false)
        {
            mesh.Clear();
            mesh.vertices = (Vector3[])m_Positions.Clone();
            var indices = new int[Math.Max(0, m_Positions.Length)];
            for (int i = 0; i < indices.Length; i++) indices[i] = i;
            mesh.SetIndices(indices, MeshTopology.LineStrip, 0);
        }

        public override Bounds localBounds
        {
            get
            {
                if (m_Positions.Length == 0) return default;
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (Vector3 p in m_Positions) b.Encapsulate(p);
                b.Expand(Math.Max(startWidth, endWidth) * widthMultiplier);
                return b;
            }
        }

        public override Bounds bounds => useWorldSpace ? localBounds : TransformBounds(localBounds, transform.localToWorldMatrix);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }

        /// <summary>
        /// These are always the sprite's own bounds; Unity uses size for the Sliced and Tiled draw
        /// modes.
        /// </summary>
        public override Bounds localBounds => sprite != null ? sprite.bounds : default;
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public enum LineAlignment { View = 0, TransformZ = 1 }

    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Curve through keyframes; evaluated piecewise linearly.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? Array.Empty<Keyframe>(); }

        public int length => keys.Length;

        public int AddKey(float time, float value)
        {
            var list = new System.Collections.Generic.List<Keyframe>(keys) { new Keyframe(time, value) };
            list.Sort((a, b) => a.time.CompareTo(b.time));
            keys = list.ToArray();
            return list.FindIndex(k => k.time == time);
        }

        /// <summary>
        /// Tangents are ignored here; Unity interpolates between keys as cubic Hermite curves using
        /// inTangent and outTangent.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, span > 0f ? (time - keys[i - 1].time) / span : 1f);
                }
            }
            return keys[keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        /// <summary>
        /// This gives a straight line here; Unity's version has flat tangents at both ends, which
        /// makes an S-shaped curve.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            Linear(timeStart, valueStart, timeEnd, valueEnd);
    }
}
