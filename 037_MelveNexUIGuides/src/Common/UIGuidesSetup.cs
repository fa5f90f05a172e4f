using MelveNex.Modules.Guides;
using MelveNex.UI.Guides.QuickGuides;

namespace MelveNex.UI.Guides
{
    /// <summary>
    /// Sets up the guides' interface once at start: the guide panel, and the quick guides bound to
    /// the guest viewer's help controls.
    /// </summary>
    public static class UIGuidesSetup
    {
        public static void Setup()
        {
            GuidesInterface.Setup();
            QuickGuidesGuestViewerBindings.Setup();
        }
    }
}
