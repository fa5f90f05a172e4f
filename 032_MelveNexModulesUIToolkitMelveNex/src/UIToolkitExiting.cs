/*
 * Closes every open tooltip when a pointer is pressed on any open root, unless the middle mouse
 * button was used.
 */
using System.Linq;
using MelveNex.Core.Data.GUI;
using WelveNia;
using UnityEngine;
using UnityEngine.UIElements;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex
{
    internal static class UIToolkitExiting
    {
        internal static void RegisterExitingActions()
        {
            foreach (VisualElement button in UIToolkitElementsQueries.UIToolkitElements.OpenRoots)
            {
                // NoTrickleDown registers for the target and bubble phases, so presses on a root's
                // children also reach this handler.
                button.RegisterCallback<PointerDownEvent>(CloseTooltipsOnPointerDown, TrickleDown.NoTrickleDown);
            }
        }

        private static void CloseTooltipsOnPointerDown(PointerDownEvent evt)
        {
            if (evt.button == (int)MouseButton.MiddleMouse) return;
            {
                // ToList takes a snapshot of OpenedTooltips before closing them. CanClose is set
                // before each close, and every entry must be a TooltipPro or the cast throws.
                TooltipWatcher.OpenedTooltips.ToList().ForEach(t =>
                {
                    TooltipPro tooltipPro = (TooltipPro)t;
                    tooltipPro.CanClose = true;
                    tooltipPro.CloseTooltip();
                });
            }
        }
    }
}
