// Stand-in for Unity's UnityEngine.Renderer / MeshRenderer / MeshFilter / SkinnedMeshRenderer (UnityEngine.CoreModule):
// materials and settings kept, world bounds computed from the mesh; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = Array.Empty<Material>();
        private bool[] m_Instanced = Array.Empty<bool>();
        private bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// Unity reports whether any camera sees the renderer; this stub has no cameras, so the
        /// result is true whenever the renderer is enabled and its object is active in the
        /// hierarchy.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int rendererPriority { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public Transform probeAnchor { get; set; }

        public Material sharedMaterial
        {
            get => m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_SharedMaterials.Clone();
            set
            {
                m_SharedMaterials = (Material[])(value ?? Array.Empty<Material>()).Clone();
                m_Instanced = new bool[m_SharedMaterials.Length];
            }
        }

        /// <summary>As in Unity, the first read makes this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (m_SharedMaterials.Length == 0) return null;
                InstanceAt(0);
                return m_SharedMaterials[0];
            }
            set
            {
                sharedMaterial = value;
                if (m_Instanced.Length > 0) m_Instanced[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_SharedMaterials.Length; i++) InstanceAt(i);
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true;
            }
        }

        private void InstanceAt(int i)
        {
            if (m_Instanced[i] || m_SharedMaterials[i] == null) return;
            m_SharedMaterials[i] = new Material(m_SharedMaterials[i]) { name = m_SharedMaterials[i].name + " (Instance)" };
            m_Instanced[i] = true;
        }

        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_SharedMaterials); }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }

        public virtual Bounds localBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : default;
            }
        }

        public virtual Bounds bounds => TransformBounds(localBounds, transform.localToWorldMatrix);

        internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 c = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents;
            Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0f, 0f));
            Vector3 ay = m.MultiplyVector(new Vector3(0f, e.y, 0f));
            Vector3 az = m.MultiplyVector(new Vector3(0f, 0f, e.z));
            var ext = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { PropertyBlock = properties; }
        /// <summary>
        /// The body is empty, so dest is left as it was; Unity copies the renderer's property block
        /// into it, and the block set through SetPropertyBlock is not read back here.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) { }
        internal MaterialPropertyBlock PropertyBlock;
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public override Bounds localBounds => sharedMesh != null ? sharedMesh.bounds : default;
        /// <summary>
        /// The body is empty, so the given mesh is left unchanged; Unity writes a snapshot of the
        /// skinned mesh into it.
        /// </summary>
        public void BakeMesh(Mesh mesh) { }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set { m_Mesh = value; m_Instanced = false; }
        }

        /// <summary>As in Unity, the first read makes this filter its own copy of a shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Instanced = true;
                }
                else if (!m_Instanced)
                {
                    m_Mesh = (Mesh)Instantiate(m_Mesh);
                    m_Mesh.name = m_Mesh.name.Replace("(Clone)", " Instance");
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetColor(int id, Color value) => m_Values[Shader.NameOf(id)] = value;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetFloat(int id, float value) => m_Values[Shader.NameOf(id)] = value;
        public void SetVector(string name, Vector4 value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public void Clear() => m_Values.Clear();
        public bool isEmpty => m_Values.Count == 0;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }
}
