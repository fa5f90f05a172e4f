// Stand-in for Unity's raw texel upload behind Texture2D/Texture3D.SetPixelData (UnityEngine.CoreModule).
using System;

namespace UnityEngine
{
    internal static class PixelData
    {
        internal static void Fill<T>(Color[] pixels, T[] data, int start, TextureFormat format)
        {
            switch (data)
            {
                case float[] f:
                    for (int i = 0; i < pixels.Length && start + i < f.Length; i++) pixels[i] = new Color(f[start + i], 0f, 0f, 1f);
                    break;
                case Color[] c:
                    Array.Copy(c, start, pixels, 0, Math.Min(pixels.Length, c.Length - start));
                    break;
                case Color32[] c32:
                    for (int i = 0; i < pixels.Length && start + i < c32.Length; i++) pixels[i] = c32[start + i];
                    break;
                case byte[] b:
                    int stride = format switch
                    {
                        TextureFormat.RGBA32 => 4, TextureFormat.ARGB32 => 4, TextureFormat.BGRA32 => 4, TextureFormat.RGB24 => 3,
                        TextureFormat.RFloat => 4, _ => 1
                    };
                    for (int i = 0; i < pixels.Length && start + (i + 1) * stride <= b.Length; i++)
                    {
                        int o = start + i * stride;
                        pixels[i] = format switch
                        {
                            TextureFormat.RGBA32 => new Color32(b[o], b[o + 1], b[o + 2], b[o + 3]),
                            TextureFormat.ARGB32 => new Color32(b[o + 1], b[o + 2], b[o + 3], b[o]),
                            TextureFormat.BGRA32 => new Color32(b[o + 2], b[o + 1], b[o], b[o + 3]),
                            TextureFormat.RGB24 => new Color32(b[o], b[o + 1], b[o + 2], 255),
                            TextureFormat.RFloat => new Color(BitConverter.ToSingle(b, o), 0f, 0f, 1f),
                            _ => new Color32(b[o], b[o], b[o], 255)
                        };
                    }
                    break;
                default:
                    throw new ArgumentException("SetPixelData: unsupported element type " + typeof(T).Name);
            }
        }
    }
}
