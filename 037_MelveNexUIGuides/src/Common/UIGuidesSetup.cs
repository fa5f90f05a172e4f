using MelveNex.Modules.Guides;
using MelveNex.Modules.HighlightPlus;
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
            // The world object a guide step points at is outlined, over the selection's outline.
            GuidesInterface.HighlightGuideTargetAction = worldInteractable =>
            {
                HighlightPlusInterface.HighlightBlock(worldInteractable?.BlockToSelect, HighlightReason.Guide);
                HighlightPlusInterface.HighlightContent(worldInteractable?.BlockToSelect == null ? worldInteractable?.ContentToSelect : null, HighlightReason.Guide);
            };
            QuickGuidesGuestViewerBindings.Setup();
        }
    }
}
