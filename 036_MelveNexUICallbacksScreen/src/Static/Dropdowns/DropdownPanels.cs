/*
 * Closes dropdown panels when a select input starts outside them. Setup subscribes OnSelectStart
 * to the global select-start event and closes the help quick-controls panel. OnSelectStart reads
 * the element GUIHelper last picked. Picks inside a tooltip or the guide floating panel change
 * nothing, a pick inside a dropdown panel closes only the other panels, and any other pick closes
 * every panel and the hyperlink popup.
 */
using MelveNex.Core.Data.GUI.Dropdown;
using MelveNex.Core.Data.GUI.WelveNia.Container.Blocks;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.GuestViewer;
using MelveNex.Modules.Guides;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.Modules.UIToolkitMelveNex.Components;
using MelveNex.UI.InputControls.GlobalInputActions;
using WelveNia;
using WelveNia.Container.Dropdowns;
using UnityEngine.UIElements;

namespace MelveNex.UI.Callbacks.Screen.Static.Dropdowns {
    /// <summary>
    /// Static logic for Flyout dropdown and floating Panels.
    /// </summary>
    internal static class DropdownPanels {
        public static void Setup() {
            // Each call adds one more listener, so Setup is meant to run once.
            GlobalInputActionManager.Instance.SelectStartedEvent.AddListener(OnSelectStart);

            UIToolkitInterface.Close(GuestViewerInterface.HelpQuickControlsDropdownPanel);
        }

        static void OnSelectStart() {
            var element = GUIHelper.Instance.pickedElement;
            if (element == null) {
                return;
            }

            // Returning here keeps open dropdowns open while the user works with a tooltip or a
            // guide.
            if (element.HasAncestorOfType<TooltipPro>() || element.HasAncestor(GuidesInterface.GuideFloatingPanel))
                return;

            // The panel holding the pick stays open, so clicks inside a panel don't close it.
            if (element.HasAncestorOfType(out DropdownPanel panel))
                panel.CloseOtherDropdownPanels();
            else {
                DropdownPanel.CloseAllDropdownPanels();

                //close popup hyperlink
                HyperLinkPopUpControl.CloseHyperLinkWindow();
            }
        }
    }
}
