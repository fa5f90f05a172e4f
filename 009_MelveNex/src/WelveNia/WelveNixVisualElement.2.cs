namespace WelveNia
{
    public partial class WelveNixVisualElement
    {
        /// <summary>
        /// Opens this element with its transition, as the static Open does.
        /// </summary>
        public void Open() => Open(this);

        /// <summary>
        /// Closes this element at once, as the static CloseWithoutTransition does.
        /// </summary>
        public void CloseWithoutTransition() => CloseWithoutTransition(this);
    }
}
