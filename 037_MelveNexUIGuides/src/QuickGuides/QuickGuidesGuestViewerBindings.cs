/*
 * Wires the guest viewer's help buttons to start the live-session and display-settings quick
 * guides, binds the help panel's display-size control to the GUI scale setting, and makes the
 * panel's accept and cancel buttons close the dropdown and then save or cancel settings changes.
 */
using MelveNex.API.User;
using MelveNex.Modules.Guides;
using MelveNex.Modules.GuestViewer;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.AppState;
using MelveNex.UI.Guides;
using MelveNex.UI.Settings;
using MelveNex.UI.UIActions;

namespace MelveNex.UI.Guides.QuickGuides
{
    static class QuickGuidesGuestViewerBindings
    {
        /// <summary>
        /// Each call adds further handlers, so calling this twice would run each click action
        /// twice.
        /// </summary>
        public static void Setup()
        {
            GuestViewerInterface.LiveSessionHelpButton.Button.clicked += async () =>
            {
                await GuidesInterface.Begin(LiveSessionQuickGuide.Guide);
            };

            GuestViewerInterface.DisplaySettingsHelpButton.Button.clicked += async () =>
            {
                await GuidesInterface.Begin(DisplaySettingsQuickGuide.Guide);
            };

            // The display-size control is bound to the same GUI scale setting that the accept and
            // cancel handlers below save or cancel.
            GuestViewerInterface.HelpUIDisplaySizeQuickControl.Bind(SettingsControlBindings.GUIBoundSettings.Display.GUIScale, true);
            
            // The dropdown is closed before the save is awaited, so it disappears at once rather
            // than after saving finishes.
            GuestViewerInterface.HelpQuickControlsAcceptButton.Button.clicked += async () =>
            {
                UIToolkitInterface.Close(
                    GuestViewerInterface.HelpQuickControlsDropdownPanel);

                await SettingsUIActions.SaveChanges();
            };
            // Cancel follows the same order as accept, closing the dropdown first and then
            // cancelling the changes.
            GuestViewerInterface.HelpQuickControlsCancelButton.Button.clicked += async () =>
            {
                UIToolkitInterface.Close(
                    GuestViewerInterface.HelpQuickControlsDropdownPanel);

                await SettingsUIActions.CancelChanges();
            };
        }
    }
}
