// Stand-in for Unity's UnityEngine.Texture3D (UnityEngine.CoreModule): a volume of pixels kept in memory.
using System;

namespace UnityEngine
{
    public class Texture3D : Texture
    {
        private readonly Color[] m_Pixels;

        /// <summary>
        /// mipChain is ignored: only one level is kept, whereas Unity allocates a mip chain when it
        /// is true.
        /// </summary>
        public Texture3D(int width, int height, int depth, TextureFormat textureFormat, bool mipChain)
        {
            SetSize(width, height);
            this.depth = depth;
            format = textureFormat;
            dimension = TextureDimension.Tex3D;
            m_Pixels = new Color[width * height * depth];
        }

        public int depth { get; }
        public TextureFormat format { get; }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public Color[] GetPixels(int miplevel) => GetPixels();

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
        }

        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public Color32[] GetPixels32()
        {
            var result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = m_Pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++) m_Pixels[i] = colors[i];
        }

        /// <summary>Raw texel data, x fastest then y then z: floats fill the red channel, colours are taken whole.</summary>
        public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) =>
            PixelData.Fill(m_Pixels, data, sourceDataStartIndex, format);

        public Color GetPixel(int x, int y, int z) => m_Pixels[(z * height + y) * width + x];

        public void SetPixel(int x, int y, int z, Color color) => m_Pixels[(z * height + y) * width + x] = color;

        /// <summary>
        /// Empty here; Unity's Apply uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }
}
