// Stand-in for CoenM.ImageHash (CoenM.ImageHash.HashAlgorithms: AverageHash, DifferenceHash,
// PerceptualHash): the three 64-bit perceptual image hashes, computed with SixLabors.ImageSharp —
// average (8x8 grey vs mean), difference (9x8 grey, left vs right neighbour) and perceptual
// (32x32 grey, 2-D DCT, the 8x8 low frequencies vs their median).
using System;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace CoenM.ImageHash
{
    public interface IImageHash
    {
        ulong Hash(Image<Rgba32> image);
    }

    internal static class Grey
    {
        /// <summary>Grey levels of the image shrunk to width x height, row by row.</summary>
        internal static double[] Pixels(Image<Rgba32> image, int width, int height)
        {
            using Image<L8> small = image.CloneAs<L8>();
            small.Mutate(c => c.Resize(new ResizeOptions { Size = new Size(width, height), Mode = ResizeMode.Stretch }));
            var result = new double[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y * width + x] = small[x, y].PackedValue;
            return result;
        }
    }
}

namespace CoenM.ImageHash.HashAlgorithms
{
    public class AverageHash : IImageHash
    {
        public ulong Hash(Image<Rgba32> image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            double[] pixels = Grey.Pixels(image, 8, 8);
            double mean = 0;
            foreach (double p in pixels)
                mean += p;
            mean /= pixels.Length;
            ulong hash = 0;
            for (int i = 0; i < 64; i++)
                if (pixels[i] >= mean)
                    hash |= 1UL << (63 - i);
            return hash;
        }
    }

    public class DifferenceHash : IImageHash
    {
        public ulong Hash(Image<Rgba32> image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            double[] pixels = Grey.Pixels(image, 9, 8);
            ulong hash = 0;
            int bit = 63;
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++, bit--)
                    if (pixels[y * 9 + x] < pixels[y * 9 + x + 1])
                        hash |= 1UL << bit;
            return hash;
        }
    }

    public class PerceptualHash : IImageHash
    {
        const int Size = 32;

        public ulong Hash(Image<Rgba32> image)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));
            double[] pixels = Grey.Pixels(image, Size, Size);

            var coefficients = new double[8 * 8];
            for (int v = 0; v < 8; v++)
            {
                for (int u = 0; u < 8; u++)
                {
                    double sum = 0;
                    for (int y = 0; y < Size; y++)
                        for (int x = 0; x < Size; x++)
                            sum += pixels[y * Size + x]
                                   * Math.Cos((2 * x + 1) * u * Math.PI / (2 * Size))
                                   * Math.Cos((2 * y + 1) * v * Math.PI / (2 * Size));
                    double cu = u == 0 ? Math.Sqrt(1.0 / Size) : Math.Sqrt(2.0 / Size);
                    double cv = v == 0 ? Math.Sqrt(1.0 / Size) : Math.Sqrt(2.0 / Size);
                    coefficients[v * 8 + u] = cu * cv * sum;
                }
            }

            var sorted = (double[])coefficients.Clone();
            Array.Sort(sorted);
            double median = (sorted[31] + sorted[32]) / 2;

            ulong hash = 0;
            for (int i = 0; i < 64; i++)
                if (coefficients[i] > median)
                    hash |= 1UL << (63 - i);
            return hash;
        }
    }
}
