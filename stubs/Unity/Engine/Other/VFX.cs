// Stand-in for Unity's UnityEngine.VFX.VisualEffect (com.unity.visualeffectgraph): exposed values kept; nothing renders.
using System.Collections.Generic;

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object
    {
    }

    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public VisualEffectAsset visualEffectAsset { get; set; }
        public float playRate { get; set; } = 1f;
        public bool pause { get; set; }
        /// <summary>
        /// This is always 0 because nothing simulates; Unity reports the live particle count.
        /// </summary>
        public int aliveParticleCount => 0;

        private T Get<T>(string name) => m_Values.TryGetValue(name, out object v) && v is T t ? t : default;

        /// <summary>
        /// This is true for a name stored by any of the setters, whatever its type; Unity checks
        /// for an exposed float property on the asset.
        /// </summary>
        public bool HasFloat(string name) => m_Values.ContainsKey(name);
        public void SetFloat(string name, float f) => m_Values[name] = f;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInt(string name, int i) => m_Values[name] = i;
        public int GetInt(string name) => Get<int>(name);
        public void SetUInt(string name, uint i) => m_Values[name] = i;
        public uint GetUInt(string name) => Get<uint>(name);
        public void SetBool(string name, bool b) => m_Values[name] = b;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetVector2(string name, Vector2 v) => m_Values[name] = v;
        public void SetVector3(string name, Vector3 v) => m_Values[name] = v;
        public Vector3 GetVector3(string name) => Get<Vector3>(name);
        public void SetVector4(string name, Vector4 v) => m_Values[name] = v;
        public void SetTexture(string name, Texture t) => m_Values[name] = t;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetMesh(string name, Mesh m) => m_Values[name] = m;
        public void SetGradient(string name, Gradient g) => m_Values[name] = g;
        public void Play() { }
        public void Stop() { }
        public void Reinit() { }
    }
}
