// Stand-in for Unity's UnityEngine.Texture2D (UnityEngine.CoreModule): pixels kept in memory; PNG/JPG decoding and
// encoding by SixLabors.ImageSharp. Rows run bottom-up as in Unity.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, mipCount > 1, linear) { }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// A new 4x4 texture is built on every read, so two reads give different objects; Unity
        /// returns the same built-in texture each time.
        /// </summary>
        public static Texture2D whiteTexture => Filled(Color.white);
        public static Texture2D blackTexture => Filled(Color.black);
        public static Texture2D grayTexture => Filled(Color.gray);

        private static Texture2D Filled(Color c)
        {
            var t = new Texture2D(4, 4);
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return t;
        }

        private void Allocate(int w, int h)
        {
            SetSize(Math.Max(w, 0), Math.Max(h, 0));
            m_Pixels = new Color[width * height];
        }

        public bool Reinitialize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Reinitialize(width, height);
        }

        public bool Resize(int width, int height) => Reinitialize(width, height);

        public Color GetPixel(int x, int y)
        {
            // Coordinates out of range are always clamped to the edge; Unity clamps or repeats
            // them according to the texture's wrap mode.
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }

        /// <summary>
        /// The UV is rounded to the nearest pixel with no blending between neighbours, and it is
        /// clamped; Unity interpolates between the four nearest pixels and follows the wrap mode.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) =>
            GetPixel((int)Math.Round(u * (width - 1)), (int)Math.Round(v * (height - 1)));

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length < m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size is too small");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>Raw texel data, rows bottom-up: floats fill the red channel, bytes follow the format, colours are taken whole.</summary>
        public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) =>
            PixelData.Fill(m_Pixels, data, sourceDataStartIndex, format);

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

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// The body is empty, so format and pixels stay as they are; Unity compresses the texture
        /// into a DXT format.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>Copies from the active RenderTexture; nothing is drawn, so it holds its own (blank) pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    SetPixel(destX + i, destY + j, rt != null ? rt.GetPixel((int)source.x + i, (int)source.y + j) : Color.black);
        }

        /// <summary>
        /// Always four bytes per pixel in RGBA order, whatever the format; Unity returns the data
        /// laid out in the texture's own format.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            Color32[] pixels = GetPixels32();
            var bytes = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                bytes[i * 4] = pixels[i].r;
                bytes[i * 4 + 1] = pixels[i].g;
                bytes[i * 4 + 2] = pixels[i].b;
                bytes[i * 4 + 3] = pixels[i].a;
            }
            return bytes;
        }

        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_Pixels.Length && i * 4 + 3 < data.Length; i++)
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        /// <summary>Decodes PNG/JPG (any format ImageSharp reads) and resizes the texture to it.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            try
            {
                using Image<Rgba32> image = Image.Load<Rgba32>(data);
                Allocate(image.Width, image.Height);
                format = TextureFormat.RGBA32;
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; x++)
                    {
                        Rgba32 p = image[x, y];
                        m_Pixels[(image.Height - 1 - y) * width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                Allocate(8, 8);
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Color.magenta;
                return false;
            }
        }

        private Image<Rgba32> ToImage()
        {
            var image = new Image<Rgba32>(Math.Max(width, 1), Math.Max(height, 1));
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    image[x, height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
                }
            }
            return image;
        }

        public byte[] EncodeToPNG()
        {
            using Image<Rgba32> image = ToImage();
            using var ms = new MemoryStream();
            image.SaveAsPng(ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            using Image<Rgba32> image = ToImage();
            using var ms = new MemoryStream();
            image.SaveAsJpeg(ms, new SixLabors.ImageSharp.Formats.Jpeg.JpegEncoder { Quality = quality });
            return ms.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.EncodeToJPG(quality);
    }
}
