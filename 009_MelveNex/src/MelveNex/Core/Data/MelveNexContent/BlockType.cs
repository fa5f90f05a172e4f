/*
 * Block kinds run from Callout (0) to OrientationPoint (12), followed by aliases that reuse those
 * values.
 */
namespace MelveNex.Core.Data.MelveNexContent
{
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
        OrientationPoint,
        ProbeSensor = Sensor,
        ProbeOrientation = Orientation,
        ProbeGps = Gps,
        ProbeTapeMeasure = TapeMeasure,
        VideoPlayer = Video,
        Sketch2D = Sketch,
        ViewPoint3D = View,
        AnnotationView = View,
        Clipping = Clip,
        Label = Callout,
        ContentMessage = Note,
        /// <summary>
        /// Set to 13 because an implicit value would follow ContentMessage (Note, 2) and repeat
        /// View's 3. Tag and Magnetometer follow as 14 and 15.
        /// </summary>
        Text = 13,
        Tag,
        Magnetometer,
    }
}
