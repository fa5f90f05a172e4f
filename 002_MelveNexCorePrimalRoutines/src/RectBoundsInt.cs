using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// This is a mutable integer rectangle. Width and Height are XMax - XMin and YMax - YMin, with
    /// no clamping.
    /// </summary>
    public class RectBoundsInt
    {
        public int XMin;
        public int XMax;
        public int YMin;
        public int YMax;

        public int Width => XMax - XMin;
        public int Height => YMax - YMin;

        public void CopyFrom(RectBoundsInt from)
        {
            XMin = from.XMin;
            XMax = from.XMax;
            YMin = from.YMin;
            YMax = from.YMax;
        }

        /// <summary>
        /// This is an overload, not an override of object.Equals, so GetHashCode and hash-based
        /// collections do not use it. A null argument throws.
        /// </summary>
        public bool Equals(RectBoundsInt other)
        {
            return XMin == other.XMin && XMax == other.XMax && YMin == other.YMin && YMax == other.YMax;
        }

        //Center computed by rounding every corner up to even number and then computing the exact midpoint
        //Therefore, there is always a pixel at the center, when the RectBoundsInt represents an exact pixel width
        //Otherwise, the center is at the corner of four pixels
        public Vector2 Center
        {
            get
            {
                //Round up all corners to even numbers
                var xSum = XMin + XMax;
                // The sums of opposite edges are rounded up to even numbers before halving. For
                // example, 0 and 3 give a sum of 3, which is bumped to 4, so the center is 2.
                var ySum = YMin + YMax;
                if (!MelveNexMath.IsEven(xSum))
                    xSum++;

                if (!MelveNexMath.IsEven(ySum))
                    ySum++;

                // Both sums are even at this point, so the integer division is exact.
                return new Vector2(xSum / 2, ySum / 2);
            }
        }
    }
}
