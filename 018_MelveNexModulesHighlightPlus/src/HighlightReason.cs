namespace MelveNex.Modules.HighlightPlus
{
    /// <summary>
    /// Why something is outlined; when several reasons have a target, the first one here is
    /// outlined.
    /// </summary>
    public enum HighlightReason
    {
        Guide,
        Selection
    }
}
