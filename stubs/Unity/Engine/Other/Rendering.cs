// Stand-in for Unity's UnityEngine.Rendering / UnityEngine.Rendering.Universal (UnityEngine.CoreModule, URP):
// pipeline assets and settings kept; nothing renders. The project's graphics settings name its URP asset, whose
// renderer's features are described in <Assets>/Settings/UniversalRenderPipelineAsset.json ({"rendererFeatures": [names]}).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
    }

    public static class GraphicsSettings
    {
        static RenderPipelineAsset s_Asset;

        /// <summary>Unless set, the project's URP asset (null when the Assets folder has none).</summary>
        public static RenderPipelineAsset renderPipelineAsset
        {
            // A null result is not stored, so each read looks for the settings file again.
            get => s_Asset ??= Universal.UniversalRenderPipelineAsset.FromProjectSettings();
            set => s_Asset = value;
        }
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

    /// <summary>The renderer feature that draws chosen layers with overrides; the project names each one.</summary>
    public class RenderObjects : ScriptableRendererFeature
    {
    }

    /// <summary>Renderer settings; the opaque layer mask sits in a private field, as URP keeps it.</summary>
    public class ScriptableRendererData : ScriptableObject
    {
        private LayerMask m_OpaqueLayerMask = -1;

        public List<ScriptableRendererFeature> rendererFeatures { get; } = new List<ScriptableRendererFeature>();
        /// <summary>
        /// Does nothing here. In URP it flags the data so the renderer is rebuilt with the changed
        /// features.
        /// </summary>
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

        internal static UniversalRenderPipelineAsset FromProjectSettings()
        {
            string root = StandIn.AssetFolder.Root;
            string path = root == null ? null : Path.Combine(root, "Settings", "UniversalRenderPipelineAsset.json");
            if (path == null || !File.Exists(path)) return null;
            var asset = CreateInstance<UniversalRenderPipelineAsset>();
            asset.name = "UniversalRenderPipelineAsset";
            foreach (JToken feature in JObject.Parse(File.ReadAllText(path))["rendererFeatures"] ?? new JArray())
            {
                var renderObjects = CreateInstance<RenderObjects>();
                renderObjects.name = (string)feature;
                asset.m_RendererData.rendererFeatures.Add(renderObjects);
            }
            return asset;
        }
    }
}
