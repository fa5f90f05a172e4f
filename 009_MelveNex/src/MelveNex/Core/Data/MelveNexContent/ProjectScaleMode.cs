namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Whether a space is shown at real or model scale.
    /// </summary>
    public enum ProjectScaleMode
    {
        RealScale,
        ModelScale,

        /// <summary>
        /// Two-hand grip names: a model-scale space is scaled around the grip, a real-scale space
        /// is never scaled.
        /// </summary>
        PivotScaling = ModelScale,
        Normal = RealScale,

        /// <summary>
        /// Names the scale-mode switch in Projects uses.
        /// </summary>
        FixedRealScale = RealScale,
        ProjectScale = ModelScale,

        /// <summary>
        /// Names the inspector's scale buttons use.
        /// </summary>
        World = RealScale,
        Model = ModelScale,

        /// <summary>
        /// Name the touch gestures use: a real-scale space is never pinch-scaled.
        /// </summary>
        Beyond = RealScale
    }
}
