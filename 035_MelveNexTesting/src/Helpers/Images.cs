/*
 * Computes perceptual hashes of screenshots, stores them as JSON, scores two hashes against each
 * other and builds per-pixel difference images. Hash fills only pHash, so Compare, which treats a
 * zero field as absent, leaves the aHash and dHash scores at zero for hashes it made. Images come
 * from PNG files or from Unity textures as Rgba32. Diff resizes the larger of its inputs in place
 * before comparing, so the caller's images can change.
 */
using CoenM.ImageHash.HashAlgorithms;
using Newtonsoft.Json;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System.IO;
using System.Numerics;
using System.Threading.Tasks;
using UnityEngine;
using Vector4 = System.Numerics.Vector4;

namespace MelveNex.Testing.Helpers
{
    /// <summary>
    /// Only fields marked JsonProperty are written and read; Compare treats a field left at zero as
    /// not computed.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal class ImageHash
    {
        [JsonProperty]
        public ulong aHash;

        [JsonProperty]
        public ulong dHash;

        [JsonProperty]
        public ulong pHash;
    }

    /// <summary>
    /// Each score stays 0 when either hash lacks that kind; otherwise it is the library's
    /// similarity of the two 64-bit values.
    /// </summary>
    internal class ImageHashSimilarity
    {
        public float aHashSimilarity;
        public float dHashSimilarity;
        public float pHashSimilarity;
    }

    internal static class Images
    {
        private static readonly AverageHash AHasher = new AverageHash();
        private static readonly DifferenceHash DHasher = new DifferenceHash();
        private static readonly PerceptualHash PHasher = new PerceptualHash();

        internal static ImageHash Hash(Image<Rgba32> image)
        {
            // The hasher gets a clone, so whatever it does to its input does not reach the
            // caller's image; aHash and dHash stay 0.
            Image<Rgba32> resizedImage = image.Clone();

            return new ImageHash()
            {
                pHash = PHasher.Hash(resizedImage)
            };
        }

        public static void Save(string path, ImageHash hash)
        {
            string text = JsonConvert.SerializeObject(hash, Formatting.Indented);

            FileInfo fileInfo = new FileInfo(path);

            // Directory is null when the path has no parent, such as a drive root; nothing is
            // written then.
            if (fileInfo.Directory == null)
            {
                Debug.LogError($"File path {path} is invalid.");
                return;
            }

            fileInfo.Directory.Create(); // If the directory already exists, this method does nothing.
            File.WriteAllText(fileInfo.FullName, text);
        }

        public static ImageHash LoadHash(string path)
        {
            string hashText = File.ReadAllText(path);
            // Properties missing from the JSON stay 0, and Compare then skips them.
            return JsonConvert.DeserializeObject<ImageHash>(hashText);
        }

        internal static ImageHashSimilarity Compare(ImageHash hash0, ImageHash hash1)
        {
            ImageHashSimilarity similarity = new ImageHashSimilarity();

            if (hash0.aHash != 0 && hash1.aHash != 0)
            {
                similarity.aHashSimilarity = (float)CoenM.ImageHash.CompareHash.Similarity(hash0.aHash, hash1.aHash);
            }
            if (hash0.dHash != 0 && hash1.dHash != 0)
            {
                similarity.dHashSimilarity = (float)CoenM.ImageHash.CompareHash.Similarity(hash0.dHash, hash1.dHash);
            }
            if (hash0.pHash != 0 && hash1.pHash != 0)
            {
                similarity.pHashSimilarity = (float)CoenM.ImageHash.CompareHash.Similarity(hash0.pHash, hash1.pHash);
            }

            return similarity;
        }



        internal static Image<Rgba32> LoadImage(string path)
        {
            // The image is decoded straight into Rgba32.
            return Image.Load<Rgba32>(path);
        }

        internal static Image<Rgba32> ConvertImage(Texture2D texture)
        {
            // Round-trips the texture through PNG bytes to get an ImageSharp image.
            return Image.Load<Rgba32>(texture.EncodeToPNG());
        }

        internal static async Task Save(string path, Image<Rgba32> image)
        {
            await image.SaveAsPngAsync(path);
        }

        private static void ScaleDownSmallerImageInPlace(Image<Rgba32> first, Image<Rgba32> second)
        {
            Image<Rgba32> smallerImage;
            Image<Rgba32> biggerImage;

            // Example: first 1920x1080 against second 1280x720 fails this test and takes the next
            // branch, so first becomes 1280x720. First at 100x200 against 200x100 counts as
            // smaller here, so second becomes 100x200.
            if (first.Width < second.Width || first.Height < second.Height)
            {
                smallerImage = first;
                biggerImage = second;
            }
            else if (second.Width < first.Width || second.Height < first.Height)
            {
                smallerImage = second;
                biggerImage = first;
            }
            else
            {
                // Equal sizes need no resize.
                return;
            }

            biggerImage.Mutate(x => x.Resize(smallerImage.Width, smallerImage.Height, KnownResamplers.MitchellNetravali));
        }

        internal static Image<Rgba32> Diff(Image<Rgba32> first, Image<Rgba32> second)
        {
            // After this both images are the same size, so their rows line up; the resized input
            // stays changed for the caller.
            ScaleDownSmallerImageInPlace(first, second);

            Image<Rgba32> diffImage = first.Clone();

            second.ProcessPixelRows(diffImage, (bAccessor, diffAccessor) =>
            {
                // y = row, x = column
                for (int y = 0; y < first.Height; y++)
                {
                    // Get a row of pixels from original and modified image.
                    var bRow = bAccessor.GetRowSpan(y);
                    var diffRow = diffAccessor.GetRowSpan(y);

                    // x is pixel of the row, iterate pixels
                    for (int x = 0; x < bRow.Length; x++)
                    {
                        // Not exactly the correct absolute value for alpha, but no matter the
                        // pixel will have the alpha it needs from the modified image.
                        diffRow[x].FromVector4(Vector4.Abs(Vector4.Subtract(diffRow[x].ToVector4(), bRow[x].ToVector4())));
                        diffRow[x].A = bRow[x].A;
                    }
                }
            });

            return diffImage;
        }
    }
}
