namespace MelveNex.Core.Data.Settings
{
    /// <summary>
    /// Floor style; None is the zero value, Default the settings' generic default.
    /// </summary>
    public enum Floor
    {
        None,
        GridCheckers,
        GridLines,
        GridLinesTransparent,
        NoFloor = None,
        Checkered = GridCheckers,
        Default = GridLinesTransparent,
    }
}
