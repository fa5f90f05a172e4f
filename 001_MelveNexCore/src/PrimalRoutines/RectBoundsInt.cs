using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// Integer counterpart of RectBoundsFloat, with the same edge layout. Width is XMax - XMin, so
    /// for tiles it counts edge-to-edge distance, not tiles inclusive.
    /// </summary>
    public class RectBoundsInt
    {
        public int XMin;
        public int XMax;
        public int YMin;
        public int YMax;

        public int Width
        {
            get
            {
                return (this.XMax - this.XMin);
            }
        }

        public int Height
        {
            get
            {
                return (this.YMax - this.YMin);
            }
        }

        public void CopyFrom(RectBoundsInt from)
        {
            this.XMin = @from.XMin;
            this.XMax = @from.XMax;
            this.YMin = @from.YMin;
            this.YMax = @from.YMax;
        }

        public bool Equals(RectBoundsInt other)
        {
            // Compares field values rather than references. Passing null throws.
            return XMin == other.XMin && XMax == other.XMax && YMin == other.YMin && YMax == other.YMax;
        }

        public Vector2 Center
        {
            get
            {
                //rounding to account for the tile anchor being in the center of tile and not in the bottom left corner
                //this may cause problem when having single dimension rectangles
                var xSum = this.XMin + this.XMax;
                var ySum = this.YMin + this.YMax;

                // When the sum is not even, it is bumped up by one before halving. For example,
                // XMin 0 and XMax 3 give sum 3, then 4, then center 2. For negatives, -3 becomes
                // -2, giving -1.
                if (!MelveNexMath.IsEven(xSum))
                {
                    //xSum is odd so round it up to get the correct x center of the rectangle
                    xSum = xSum + 1;
                }
                if (!MelveNexMath.IsEven(ySum))
                {
                    ySum = ySum + 1;
                }
                // This is integer division, done before the conversion to float, so the center
                // always lands on a whole number.
                return new Vector2(xSum / 2, ySum / 2);
            }
        }

    }

}
