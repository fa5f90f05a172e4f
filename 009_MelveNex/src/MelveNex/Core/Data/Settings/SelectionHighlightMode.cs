/*
 * Nothing is 0; HighlightNone and HighlightOnSelect reuse 0 and 1.
 */
namespace MelveNex.Core.Data.Settings
{
    public enum SelectionHighlightMode
    {
        Nothing,
        Outline,
        OutlineOnTop,
        HighlightNone = Nothing,
        HighlightOnSelect = Outline,
    }
}
