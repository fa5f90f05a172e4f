// Stand-in for Unity's UnityEngine.Material / Shader (UnityEngine.CoreModule): shader properties kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>
        /// This never returns null; Unity returns null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
                return id;
            }
        }

        internal static string NameOf(int id)
        {
            lock (s_Ids)
            {
                foreach (KeyValuePair<string, int> p in s_Ids)
                    if (p.Value == id) return p.Key;
            }
            return "#" + id;
        }

        /// <summary>
        /// This is always true; Unity reports false for shaders that cannot run on the current
        /// hardware.
        /// </summary>
        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;

        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
    }

    public class Material : Object
    {
        private Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_Props = new Dictionary<string, object>(source.m_Props);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        internal override Object CloneObject() => new Material(this);

        public Shader shader { get; set; }
        /// <summary>
        /// The value stays -1 when unset; Unity's getter returns the shader's queue in that case.
        /// </summary>
        public int renderQueue { get; set; } = -1;
        public bool enableInstancing { get; set; }
        public string[] shaderKeywords { get => new List<string>(m_Keywords).ToArray(); set => m_Keywords = new HashSet<string>(value); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>
        /// Offset and scale are stored under their own keys, so GetVector("_MainTex_ST") does not
        /// reflect them as it does in Unity.
        /// </summary>
        public Vector2 mainTextureOffset { get => GetVector("_MainTex_ST_Offset"); set => SetVector("_MainTex_ST_Offset", value); }
        public Vector2 mainTextureScale { get => m_Props.ContainsKey("_MainTex_ST_Scale") ? (Vector2)GetVector("_MainTex_ST_Scale") : Vector2.one; set => SetVector("_MainTex_ST_Scale", value); }

        private T Get<T>(string key, T fallback) => m_Props.TryGetValue(key, out object v) && v is T t ? t : fallback;

        /// <summary>
        /// This is true only once a value has been set; Unity reports whether the shader declares
        /// the property.
        /// </summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name);
        public bool HasProperty(int id) => HasProperty(Shader.NameOf(id));

        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public Color GetColor(string name) => Get(name, Color.white);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string name) => Get(name, 0f);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public void SetInt(int id, int value) => SetInt(Shader.NameOf(id), value);
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetInteger(string name, int value) => SetInt(name, value);
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int id, Vector4 value) => SetVector(Shader.NameOf(id), value);
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public Vector4 GetVector(int id) => GetVector(Shader.NameOf(id));
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public void SetTexture(int id, Texture value) => SetTexture(Shader.NameOf(id), value);
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));
        public void SetMatrix(string name, Matrix4x4 value) => m_Props[name] = value;
        public void SetFloatArray(string name, float[] values) => m_Props[name] = values;
        public void SetVectorArray(string name, Vector4[] values) => m_Props[name] = values;
        public void SetColorArray(string name, Color[] values) => m_Props[name] = values;
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public void SetOverrideTag(string tag, string val) => m_Props["tag:" + tag] = val;
        public void CopyPropertiesFromMaterial(Material mat) { m_Props = new Dictionary<string, object>(mat.m_Props); m_Keywords = new HashSet<string>(mat.m_Keywords); }
    }
}
