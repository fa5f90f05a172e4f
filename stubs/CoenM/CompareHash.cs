// Stand-in for CoenM.ImageHash's CompareHash (CoenM.ImageHash): similarity of two 64-bit image hashes,
// in percent of equal bits.
using System.Numerics;

namespace CoenM.ImageHash
{
    public static class CompareHash
    {
        /// <summary>100 for equal hashes, 0 when every bit differs.</summary>
        public static double Similarity(ulong hash1, ulong hash2)
        {
            return (64 - BitOperations.PopCount(hash1 ^ hash2)) * 100.0 / 64;
        }
    }
}
