/*
 * Opens the login panel whenever the guest viewer raises its create-account action.
 */
using MelveNex.Modules.GuestViewer;
using MelveNex.UI.UIActions;

namespace MelveNex.UI.Callbacks.Screen.Static
{
    internal static class GuestViewerUICallbacks
    {
        internal static void Register()
        {
            GuestViewerInterface.CreateAccountLinkAction += () => UIActionsInterface.OpenLoginPanel();
        }
    }
}
