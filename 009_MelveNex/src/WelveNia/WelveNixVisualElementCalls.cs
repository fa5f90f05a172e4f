namespace WelveNia
{
    /// <summary>
    /// Instance-style calls of WelveNixVisualElement's static Open and CloseWithoutTransition. As
    /// extensions, a null element reaches them and is skipped there, as the static ones skip it.
    /// </summary>
    public static class WelveNixVisualElementCalls
    {
        /// <summary>
        /// Opens the element with its transition, as the static Open does.
        /// </summary>
        public static void Open(this WelveNixVisualElement element) => WelveNixVisualElement.Open(element);

        /// <summary>
        /// Closes the element at once, as the static CloseWithoutTransition does.
        /// </summary>
        public static void CloseWithoutTransition(this WelveNixVisualElement element) =>
            WelveNixVisualElement.CloseWithoutTransition(element);
    }
}
