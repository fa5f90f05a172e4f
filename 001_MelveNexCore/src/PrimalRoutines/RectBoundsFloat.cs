using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// Axis-aligned rectangle stored by its edges. Width and Height are only meaningful while each
    /// Min is not above its Max; nothing here enforces that.
    /// </summary>
    public class RectBoundsFloat
    {
        public float XMin;
        public float XMax;
        public float YMin;
        public float YMax;

        public float Width
        {
            get
            {
                return (this.XMax - this.XMin);
            }
        }

        public float Height
        {
            get
            {
                return (this.YMax - this.YMin);
            }
        }

        public Vector2 Center
        {
            get
            {
                // Midpoint of each axis. For example, XMin 2 and XMax 6 give a center x of 4.
                var xMid = (this.XMin + this.XMax) / 2;
                var yMid = (this.YMin + this.YMax) / 2;

                return new Vector2(xMid, yMid);
            }
        }

        /// <summary>
        /// Copies values into this existing instance, so other holders of this reference see the
        /// change.
        /// </summary>
        public void CopyFrom(RectBoundsFloat from)
        {
            this.XMin = from.XMin;
            this.XMax = from.XMax;
            this.YMin = from.YMin;
            this.YMax = from.YMax;
        }

        /// <summary>
        /// Multiplies all the bound's values by the factor
        /// </summary>
        /// <param name="factor"></param>
        /// <returns></returns>
        public RectBoundsFloat Scale(float factor)
        {
            // Scales around the origin, not around the center. For example, bounds 2..4 with
            // factor 2 become 4..8. A negative factor makes each Min larger than its Max.
            var scaledBounds = new RectBoundsFloat()
            {
                XMin = factor * this.XMin,
                XMax = factor * this.XMax,
                YMin = factor * this.YMin,
                YMax = factor * this.YMax
            };
            return scaledBounds;
        }

        /// <summary>
        /// Uses the argument to limit this bounds if the argument <b>overlaps</b> this bounds 
        /// </summary>
        /// <param name="limitingBounds"></param>
        /// <returns></returns>
        public RectBoundsFloat Limit(RectBoundsFloat limitingBounds)
        {
            //   |--  limiting bounds--| means window bounds
            //
            //      |--  requested bounds--| means view bounds
            RectBoundsFloat limitedBounds = new RectBoundsFloat();

            // Works on a copy, so this instance and the argument stay unchanged.
            limitedBounds.CopyFrom(this);

            // Each edge is clamped on its own. If the two rectangles do not overlap, the result
            // can end up with a Min above its Max.
            if (limitedBounds.XMin < limitingBounds.XMin)
                limitedBounds.XMin = limitingBounds.XMin;

            if (limitedBounds.XMax > limitingBounds.XMax)
                limitedBounds.XMax = limitingBounds.XMax;

            if (limitedBounds.YMin < limitingBounds.YMin)
                limitedBounds.YMin = limitingBounds.YMin;

            if (limitedBounds.YMax > limitingBounds.YMax)
                limitedBounds.YMax = limitingBounds.YMax;

            return limitedBounds;
        }

        /// <summary>
        /// Converts to an int bounds where mins are floored and maxs are ceiled
        /// </summary>
        /// <returns></returns>
        public RectBoundsInt ToRectBoundsInt()
        {
            // Flooring the mins and ceiling the maxes only ever grows the area, so the integer
            // bounds always contain the float bounds. For example, 1.2..3.4 becomes 1..4.
            var roundedBounds = new RectBoundsInt()
            {
                XMin = Mathf.FloorToInt(this.XMin),
                XMax = Mathf.CeilToInt(this.XMax),
                YMin = Mathf.FloorToInt(this.YMin),
                YMax = Mathf.CeilToInt(this.YMax)
            };

            return roundedBounds;
        }
    }

}
