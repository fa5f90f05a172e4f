namespace MelveNex.Testing.Helpers
{
    /// <summary>
    /// Wraps text in inline HTML spans, which only renderers that allow raw HTML will colour.
    /// </summary>
    public static class Markdown
    {
        /// <summary>
        /// A text enclosed in this method can be styled with red color intensity in a markdown render.
        /// </summary>
        /// <param name="text">The input string</param>
        /// <returns>An html string</returns>
        public static string RedText(string text)
        {
            // Text is not escaped, so markup inside it is passed through as-is.
            return "<span style=\"color:red\">" + text + "</span>";
        }

        /// <summary>
        /// A text enclosed in this method can be styled with green color intensity in a markdown render.
        /// </summary>
        /// <param name="text">The input string</param>
        /// <returns>An html string</returns>
        public static string GreenText(string text)
        {
            return "<span style=\"color:green\">" + text + "</span>";
        }
    }
}
