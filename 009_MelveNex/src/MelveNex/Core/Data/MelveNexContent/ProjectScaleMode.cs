namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Whether a space is shown at real or model scale.
    /// </summary>
    public enum ProjectScaleMode
    {
        RealScale,
        ModelScale
    }
}
