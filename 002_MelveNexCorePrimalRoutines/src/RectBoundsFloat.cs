/*
 * Stores an axis-aligned rectangle as float edge values and derives its size, midpoint, scaled and
 * clamped copies and an integer version. Scale, Limit and ToRectBoundsInt return new objects and
 * leave this one unchanged.
 */
using UnityEngine;

namespace MelveNex.Core.PrimalRoutines
{
    public class RectBoundsFloat
    {
        public float XMin;
        public float XMax;
        public float YMin;
        public float YMax;

        public float Width => XMax - XMin;
        public float Height => YMax - YMin;
        public Vector2 Center => new Vector2((XMin + XMax) / 2, (YMin + YMax) / 2);

        public void CopyFrom(RectBoundsFloat from)
        {
            XMin = from.XMin;
            XMax = from.XMax;
            YMin = from.YMin;
            YMax = from.YMax;
        }

        /// <summary>
        /// Multiplies every edge about the origin, not the center, so X 2..4 scaled by 2 becomes
        /// 4..8 and the center moves from 3 to 6.
        /// </summary>
        public RectBoundsFloat Scale(float factor)
        {
            return new RectBoundsFloat
            {
                XMin = factor * XMin,
                XMax = factor * XMax,
                YMin = factor * YMin,
                YMax = factor * YMax
            };
        }

        public RectBoundsFloat Limit(RectBoundsFloat limitingBounds)
        {
            var r = new RectBoundsFloat();
            r.CopyFrom(this);
            // Edges are clamped one by one, so a rectangle lying outside the limit can end
            // inverted: X 5..8 limited to 0..3 gives 5..3, a Width of -2.
            if (r.XMin < limitingBounds.XMin)
                r.XMin = limitingBounds.XMin;
            if (r.XMax > limitingBounds.XMax)
                r.XMax = limitingBounds.XMax;

            if (r.YMin < limitingBounds.YMin)
                r.YMin = limitingBounds.YMin;
            if (r.YMax > limitingBounds.YMax)
                r.YMax = limitingBounds.YMax;
            return r;
        }

        //Rounds min up and max up to get a corresponding RectBoundsInt
        public RectBoundsInt ToRectBoundsInt()
        {
            return new RectBoundsInt {
                XMin = Mathf.CeilToInt(XMin),
                XMax = Mathf.CeilToInt(XMax),
                YMin = Mathf.CeilToInt(YMin),
                YMax = Mathf.CeilToInt(YMax)
            };
        }
    }
}
