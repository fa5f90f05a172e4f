/*
 * Pen tools run from Unset (0) to Eraser (5), with aliases; no member has the value 6.
 */
namespace MelveNex.Core.Data.MelveNexContent.Annotations
{
    public enum PenMode
    {
        Unset,
        None,
        FreeHand,
        PointWise,
        StraightLine,
        Eraser,
        Undefined = Unset,
        Sketch = FreeHand,
        HandDrawingFreehand = FreeHand,
        HandDrawingPointwise = PointWise,
        Point = PointWise,
        HandDrawingLine = StraightLine,
        Erase = Eraser,
        Polyline = FreeHand,
        /// <summary>
        /// Set to 7 because an implicit value would follow Polyline (2) and repeat PointWise's 3.
        /// Move and View follow as 8 and 9.
        /// </summary>
        Rectangle = 7,
        Move,
        View,
        ViewMode = View,
        ManipulatePlane = Move,
    }
}
