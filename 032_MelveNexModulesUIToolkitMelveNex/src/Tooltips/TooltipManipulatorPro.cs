/*
 * Shows TooltipPro popups for controls, filling their text and see-also links from an optional
 * LiquidpediaEntry. Pointer and long-press callbacks first find the owning WelveNixVisualElement
 * and create its TooltipPro on first use. They then add it to the shared
 * TooltipWatcher.PointerEnterEventQueue, and after a short delay only the element queued last is
 * opened. All handlers check the global ShowTooltips setting except the middle-button pin.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.WelveNia;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.UIToolkitMelveNex.Liquidpedia;
using WelveNia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Application = UnityEngine.Application;
using UIToolkitElementsQueries = MelveNex.Core.Data.GUI.UIToolkitElementsQueries;

namespace MelveNex.Modules.UIToolkitMelveNex.Tooltips
{
    /// <summary>
    /// Manipulator that shows a TooltipPro for a control. Desktop and XR open it on pointer enter,
    /// mobile opens it on long press. One TooltipPro is created lazily per WelveNixVisualElement
    /// and reused.
    /// </summary>
    public class TooltipManipulatorPro : PointerManipulator
    {
        private readonly LiquidpediaEntry _liquidpediaEntry;
        /// <summary>
        /// Read on every event, so changing the setting takes effect without registering the
        /// callbacks again.
        /// </summary>
        public static bool tooltipsEnabled => GlobalSettingsState.AppliedInstance.GUIContent.ShowTooltips.Value;

        /// <summary>
        /// With a null entry, the popup shows plain text and loses its open-entry button and its
        /// see-also section.
        /// </summary>
        public TooltipManipulatorPro([CanBeNull] LiquidpediaEntry liquidpediaEntry = null)
        {
            _liquidpediaEntry = liquidpediaEntry;
        }

        protected override void RegisterCallbacksOnTarget()
        {
            switch (AppConfig.Platform)
            {
                case Platform.Windows:
                case Platform.XR:
                    target.RegisterCallback<PointerEnterEvent>(MouseInTarget);
                    target.RegisterCallback<PointerDownEvent>(pointerEvent =>
                    {
                        var welveNixVisualElement = GetWelveNixElementWithTooltip(pointerEvent.target);
                        // Pressing button 2, the middle button, pins the tooltip by clearing
                        // CanClose.
                        if (pointerEvent.button == 2) welveNixVisualElement.TooltipPro.CanClose = false;
                    });
                    target.RegisterCallback<PointerLeaveEvent>(evt => MouseOut(evt.target));
                    return;
                case Platform.Mobile:
                {
                    target.RegisterCallbackOnLongPress(LongPointerPressed);
                    return;
                }
            }

            // Any platform value other than the three handled above throws, both here and in
            // UnregisterCallbacksFromTarget.
            throw new ArgumentOutOfRangeException();
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            // Supported platforms return without removing any of the callbacks registered above.
            switch (AppConfig.Platform)
            {
                case Platform.Windows:
                case Platform.Mobile:
                case Platform.XR:
                    return;
            }

            throw new ArgumentOutOfRangeException();
        }

        private async void LongPointerPressed()
        {
            if (!tooltipsEnabled) return;
            var welveNixVisualElement = GetWelveNixElementWithTooltip(target);
            await MouseInTarget(welveNixVisualElement);
            // CanClose is cleared only after the open has been awaited, which leaves the
            // long-pressed tooltip pinned.
            welveNixVisualElement.TooltipPro.CanClose = false;
        }

        private async void MouseInTarget(PointerEnterEvent pointerEnterEvent)
        {
            if (!tooltipsEnabled) return;
            var welveNixVisualElement = GetWelveNixElementWithTooltip(pointerEnterEvent.target);
            await MouseInTarget(welveNixVisualElement);
        }

        /// <summary>
        /// Uses the event target itself when it is a WelveNixVisualElement, otherwise its
        /// nearest such ancestor. Throws when neither exists, including when the target is not a
        /// VisualElement.
        /// </summary>
        private static WelveNixVisualElement GetWelveNixElementWithTooltip(IEventHandler eventHandler)
        {
            WelveNixVisualElement welveNixVisualElement;
            var visualElement = eventHandler as VisualElement;
            if (visualElement is WelveNixVisualElement element)
                welveNixVisualElement = element;
            else
                welveNixVisualElement = visualElement?.GetFirstAncestorOfType<WelveNixVisualElement>();

            if (welveNixVisualElement == null)
                throw new Exception($"No WelveNixVisualElement found for {visualElement}");

            return welveNixVisualElement;
        }

        private async Task MouseInTarget(WelveNixVisualElement welveNixVisualElement)
        {
            if (welveNixVisualElement.TooltipPro == null) CreateTooltipPro(welveNixVisualElement);
            // The text is compared through the hash of target.tooltip and reset only when it
            // differs.
            if (welveNixVisualElement.TooltipPro.textHash != target.tooltip.GetHashCode())
                welveNixVisualElement.TooltipPro.SetText(target.tooltip);

            // The queue is shared by every manipulator. Say A and then B are entered within 50 ms,
            // so the queue is [A, B]. The first continuation to run clears it and opens B; the
            // second finds it empty and returns. Only B opens.
            TooltipWatcher.PointerEnterEventQueue.Add(welveNixVisualElement);

            await Task.Delay(50);

            if (TooltipWatcher.PointerEnterEventQueue.Count == 0)
                return;

            var last = TooltipWatcher.PointerEnterEventQueue.LastOrDefault();
            TooltipWatcher.PointerEnterEventQueue.Clear();

            if (last != null)
                await last.TooltipPro.OpenTooltip(last);
        }

        private void CreateTooltipPro(WelveNixVisualElement welveNixVisualElement)
        {
            // Built once per element. XR attaches it to a shared container, other platforms to the
            // element itself.
            var tooltipPro =
                new TooltipPro($"Tooltip of {welveNixVisualElement.name}")
                {
                    PanelAttachedTo = AppConfig.Platform == Platform.XR
                        ? UIToolkitElementsQueries.UIToolkitElements.XRTooltipsContainer
                        : welveNixVisualElement
                };

            welveNixVisualElement.TooltipPro = tooltipPro;
            // Closed right after creation, so the popup starts hidden until OpenTooltip.
            UIToolkitInterface.Close(welveNixVisualElement.TooltipPro);

            if (_liquidpediaEntry == null)
            {
                welveNixVisualElement.TooltipPro.SetText(target.tooltip);
                welveNixVisualElement.TooltipPro.openLiquidpediaButton.RemoveFromHierarchy();
                welveNixVisualElement.TooltipPro.seeAlsoSection.RemoveFromHierarchy();
                return;
            }

            ShowLiquidpediaEntry(welveNixVisualElement.TooltipPro);
            // Windows opens the entry's external link, while XR and Mobile open the in-app panel
            // and select the entry. The tooltip closes afterwards in every case.
            welveNixVisualElement.TooltipPro.openLiquidpediaButton.clicked += () =>
            {
                switch (AppConfig.Platform)
                {
                    case Platform.Windows:
                        Application.OpenURL(_liquidpediaEntry.NotionLink);
                        break;
                    case Platform.XR:
                    case Platform.Mobile:
                        UIToolkitElementsQueries.UIToolkitElements.LiquidpediaPanel.OpenWindow(true);
                        Liquidpedia.Liquidpedia.SelectEntryByObject(_liquidpediaEntry);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                welveNixVisualElement.TooltipPro.CloseTooltip();
            };
        }

        private void MouseOut(IEventHandler pointerEnterEventTarget)
        {
            if (!tooltipsEnabled) return;
            // The null-conditional covers elements whose TooltipPro was never created, for example
            // when tooltips were off at pointer enter.
            GetWelveNixElementWithTooltip(pointerEnterEventTarget).TooltipPro?.CloseTooltip();
        }


        private void ShowLiquidpediaEntry(TooltipPro tooltipPro)
        {
            if (target.tooltip != null) tooltipPro.SetText(target.tooltip);

            // SeeAlsoValues records the links already added, so none is added twice. A link that
            // CreateLinkWithTooltip returns as null is neither shown nor recorded.
            var tempSeeAlsoValues = tooltipPro.SeeAlsoValues;
            if (_liquidpediaEntry?.Hyperlinks is {Count: > 0})
                _liquidpediaEntry.Hyperlinks.ForEach(link =>
                {
                    if (tempSeeAlsoValues.Contains(link))
                        return;

                    var visualElement = Liquidpedia.Liquidpedia.CreateLinkWithTooltip(link);
                    if (visualElement == null)
                        return;

                    tooltipPro.seeAlsoSection.Add(visualElement);
                    tempSeeAlsoValues.Add(link);
                });
            else
                tooltipPro.seeAlsoSection.RemoveFromHierarchy();

            tooltipPro.MarkDirtyRepaint();
        }
    }
}
