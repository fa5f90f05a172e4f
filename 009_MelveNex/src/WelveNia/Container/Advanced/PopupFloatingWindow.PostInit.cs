namespace WelveNia.Container.Advanced
{
    public partial class PopupFloatingWindow
    {
        /// <summary>
        /// Run after a popup is built from UXML: the window made by the constructor joins this
        /// element, so the popup shows where the UXML places it.
        /// </summary>
        internal void PostInit()
        {
            if (_floatingWindow.parent == null)
                hierarchy.Add(_floatingWindow);
        }
    }
}
