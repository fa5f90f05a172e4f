namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Block kinds; only some of them have a control in AnnotationBaseBlock.
    /// </summary>
    public enum BlockType
    {
        Callout,
        Image,
        Note,
        View,
        Video,
        Sketch,
        Clip,
        Sensor,
        Orientation,
        Gps,
        TapeMeasure,
        SurfacePoint,
        OrientationPoint
    }
}
