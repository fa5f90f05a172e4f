namespace MelveNex.Core.Data.Settings
{
    /// <summary>
    /// Floor style; None is the default.
    /// </summary>
    public enum Floor
    {
        None,
        GridCheckers,
        GridLines,
        GridLinesTransparent,
        NoFloor = None,
        Checkered = GridCheckers,
    }
}
