namespace MelveNex.Modules.HighlightPlus
{
    /// <summary>
    /// Why something is outlined.
    /// </summary>
    public enum HighlightReason
    {
        Selection
    }
}
