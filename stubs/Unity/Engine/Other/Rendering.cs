// Stand-in for Unity's UnityEngine.Rendering / UnityEngine.Rendering.Universal (UnityEngine.CoreModule, URP):
// pipeline assets and settings kept; nothing renders.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
        public static RenderPipelineAsset defaultRenderPipeline { get => renderPipelineAsset; set => renderPipelineAsset = value; }
    }

    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        DstColor = 2,
        SrcColor = 3,
        OneMinusDstColor = 4,
        SrcAlpha = 5,
        OneMinusSrcColor = 6,
        DstAlpha = 7,
        OneMinusDstAlpha = 8,
        SrcAlphaSaturate = 9,
        OneMinusSrcAlpha = 10
    }

    public enum CullMode { Off = 0, Front = 1, Back = 2 }
}

namespace UnityEngine.Rendering.Universal
{
    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        public bool isActive { get; private set; } = true;
        public void SetActive(bool active) => isActive = active;
    }

    /// <summary>Renderer settings; the opaque layer mask sits in a private field, as URP keeps it.</summary>
    public class ScriptableRendererData : ScriptableObject
    {
        private LayerMask m_OpaqueLayerMask = -1;

        public List<ScriptableRendererFeature> rendererFeatures { get; } = new List<ScriptableRendererFeature>();
        public void SetDirty() { }
    }

    public class ScriptableRenderer
    {
        private readonly ScriptableRendererData m_Data;

        public ScriptableRenderer(ScriptableRendererData data) { m_Data = data; }

        protected List<ScriptableRendererFeature> rendererFeatures => m_Data.rendererFeatures;
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        private readonly ScriptableRendererData m_RendererData = new ScriptableRendererData();
        private ScriptableRenderer m_Renderer;

        public float renderScale { get; set; } = 1f;
        public int msaaSampleCount { get; set; } = 1;
        public bool supportsHDR { get; set; } = true;
        public float shadowDistance { get; set; } = 50f;
        public ScriptableRenderer scriptableRenderer => m_Renderer ??= new ScriptableRenderer(m_RendererData);
        internal ScriptableRendererData scriptableRendererData => m_RendererData;
    }
}
