/*
 * Wraps text in rich-text underline or justified-alignment tags, passing null through unchanged.
 */
namespace MelveNex.Core.PrimalRoutines
{
    public static class TextHelpers
    {
        public static string Underline(string text)
        {
            return text == null ? null : $"<u>{text}</u>";
        }

        public static string FullJustify(this string text)
        {
            return text == null ? null : $"<align=\"justified\">{text}</align>";
        }
    }
}
