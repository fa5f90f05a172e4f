// Stand-in for Unity's UnityEngine.RenderTexture (UnityEngine.CoreModule): a render target that nothing draws into;
// it holds blank pixels of its size.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private Color[] m_Pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            SetSize(width, height);
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool enableRandomWrite { get; set; }
        public bool useMipMap { get; set; }
        public bool IsCreated() => m_Pixels != null;

        public bool Create()
        {
            m_Pixels = new Color[width * height];
            return true;
        }

        public void Release() { m_Pixels = null; }

        public void DiscardContents() { }

        internal Color GetPixel(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= width || y >= height) return Color.clear;
            return m_Pixels[y * width + x];
        }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture(width, height, depthBuffer, format);

        public static void ReleaseTemporary(RenderTexture temp) => temp?.Release();
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11,
        RFloat = 14
    }
}
