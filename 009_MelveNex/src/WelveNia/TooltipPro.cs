/*
 * Shows a delayed, positioned tooltip panel with a body label, a "See Also" row and a button.
 * Static lists in TooltipWatcher track which tooltips are opening, open or closing across all
 * instances. OpenTooltip registers the tooltip and waits, then opens it below its target only if
 * IsOpening is still true. CloseTooltip waits 200 ms and closes only if no open is pending and the
 * pointer has left. Because CloseTooltip resets IsOpening, a close request made while an open is
 * still waiting cancels that open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.GUI.WelveNia;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia
{
    public static class TooltipWatcher
    {
        /// <summary>
        /// OpenTooltip adds a tooltip here just before opening it, and CloseTooltip removes it when
        /// it actually closes.
        /// </summary>
        public static readonly List<WelveNixVisualElement> OpenedTooltips = new List<WelveNixVisualElement>();

        /// <summary>
        /// Each list holds a tooltip only for the length of an OpenTooltip or CloseTooltip call,
        /// since each method removes the tooltip again at its end.
        /// </summary>
        public static readonly List<WelveNixVisualElement> StartOpeningTooltip = new List<WelveNixVisualElement>();
        public static readonly List<WelveNixVisualElement> StartClosingTooltip = new List<WelveNixVisualElement>();

        public static readonly List<WelveNixVisualElement> PointerEnterEventQueue = new List<WelveNixVisualElement>();
    }

    /// <summary>
    /// A container just like the standard tooltip, except that it can have multiple elements inside and it is used as the main
    /// standard for marking modularity
    /// </summary>
    public class TooltipPro : WelveNixVisualElementContainer
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<TooltipPro, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
            }
        }

        private static bool DebugTooltips = false;
        private readonly Label _label;
        /// <summary>
        /// Delay in milliseconds that OpenTooltip uses when it gets the default argument of -1.
        /// </summary>
        public const int TooltipDelay = 2000;

        private const string USSClassName = "tooltip";
        private const string USSLabel = "tooltip__label";

        /// <summary>
        /// Set while the pointer is over the tooltip, so that CloseTooltip keeps it open while the
        /// user is reading or clicking it.
        /// </summary>
        public bool OnTooltip = false;
        public bool CanClose = true;

        public readonly List<string> SeeAlsoValues = new List<string>();
        public VisualElement seeAlsoSection;
        public readonly Button openLiquidpediaButton;

        /// <summary>
        /// If set to true and we attempt to open the tooltip, we'll wait a small duration and we will check this bool; if it is
        /// still set to true then we'll actually open the tooltip.  If is false, we cancel the tooltip opening.
        /// </summary>
        public bool IsOpening;

        public VisualElement PanelAttachedTo;

        public EventCallback<PointerUpEvent> OpenTooltipCallback;

        public TooltipPro(string name1) : this()
        {
            this.name = name1;
        }
        public TooltipPro()
        {
            VisualElement content = CreateTooltip();

            // The content goes through hierarchy.Add, which places it directly under this element
            // without using the content container.
            this.hierarchy.Add(content);
            AddToClassList("transition-tooltip");
            AddToClassList("transition-trigger");
            AddToClassList("fade-close");
            pickingMode = PickingMode.Position;

            style.position = Position.Absolute;
            style.minWidth = 300f;

            _label = content.Q<Label>("tooltip-body");
            _label.AddToClassList(USSLabel);
            _label.text = "This is the content of the tooltip";

            this.seeAlsoSection = content.Q<VisualElement>("tooltip-see-also-section");
            this.openLiquidpediaButton = content.Q<Button>("tooltip-open-liquidpedia-button");

            RegisterCallback((PointerEnterEvent evt) => OnTooltip = true);
            // Leaving the tooltip clears OnTooltip before CloseTooltip runs, so that the check
            // after the 200 ms wait does not block the close.
            RegisterCallback((PointerLeaveEvent evt) =>
            {
                OnTooltip = false;

                if (CanClose)
                    CloseTooltip();
            });
        }

        private static VisualElement CreateTooltip()
        {
            var vePanel = new VisualElement();

            vePanel.AddToClassList(USSClassName);

            // The 0 to 255 channel value is divided by 255 to get Color's 0 to 1 range.
            vePanel.style.borderLeftColor = new Color(4 / 255f, 4 / 255f, 4 / 255f);
            vePanel.style.borderRightColor = new Color(4 / 255f, 4 / 255f, 4 / 255f);
            vePanel.style.borderTopColor = new Color(4 / 255f, 4 / 255f, 4 / 255f);
            vePanel.style.borderBottomColor = new Color(4 / 255f, 4 / 255f, 4 / 255f);

            //Content parent
            var veTableLeft = new VisualElement();
            veTableLeft.pickingMode = PickingMode.Ignore;
            veTableLeft.style.alignSelf = Align.FlexStart;
            vePanel.Add(veTableLeft);


            //Tooltip body
            Label tooltipBody = new Label();
            tooltipBody.pickingMode = PickingMode.Ignore;
            tooltipBody.name = "tooltip-body";
            tooltipBody.text = "This is the demo tooltip. ";
            tooltipBody.displayTooltipWhenElided = true;
            veTableLeft.Add(tooltipBody);

            //See also
            VisualElement seeAlsoSection = new VisualElement();
            seeAlsoSection.pickingMode = PickingMode.Ignore;
            seeAlsoSection.name = "tooltip-see-also-section";
            seeAlsoSection.style.flexDirection = FlexDirection.Row;
            seeAlsoSection.style.marginTop = 8;
            seeAlsoSection.style.flexWrap = Wrap.Wrap;
            vePanel.Add(seeAlsoSection);

            Label seeAlsoTitle = new Label();
            seeAlsoTitle.pickingMode = PickingMode.Ignore;
            seeAlsoTitle.text = "See Also: ";
            seeAlsoTitle.displayTooltipWhenElided = true;
            seeAlsoSection.Add(seeAlsoTitle);

            //Open liquidpedia
            var openLiquidpediaButton = new Button() { name = "tooltip-open-liquidpedia-button", displayTooltipWhenElided = true };
            openLiquidpediaButton.AddToClassList("tooltip__open_liquidpedia");
            vePanel.Add(openLiquidpediaButton);

            return vePanel;
        }

        public async Task OpenTooltip(VisualElement panelAttachedTo, int tooltipDelay = -1)
        {
            // -1 acts as "use the default", so a caller cannot ask for a delay of -1 itself.
            if (tooltipDelay == -1)
            {
                tooltipDelay = TooltipDelay;
            }

            TooltipWatcher.StartOpeningTooltip.Add(this);

            this.IsOpening = true;

            // The wait is skipped while the element is transitioning, so it opens without the
            // usual pause.
            if (!this.Transitioning)
                await Task.Delay(tooltipDelay);

            // The root is taken from the panel of the PanelAttachedTo field. If that field, its
            // panel or its visual tree is null, the chain yields null and the open is cancelled.
            // First() throws if the tree has no children.
            var elementToOpen = PanelAttachedTo?.panel?.visualTree?.Children().First();

            if (elementToOpen != null)
            {
                // A CloseTooltip call during the delay sets IsOpening to false, so the tooltip is
                // not opened here.
                if (IsOpening)
                {
                    TooltipWatcher.OpenedTooltips.Add(this);
                    
                    Open(this, 0, true, true, false);
                    // The tooltip is placed below panelAttachedTo, inside the root's first child.
                    await MoveElementToPosition(elementToOpen, panelAttachedTo, RelativePosition.Bottom);
                }

                IsOpening = false;
            }
            else
            {
                Debug.LogWarning("Canceling opening tooltip for " + panelAttachedTo.name + " because its target parent is null.");
                this.IsOpening = false;
            }

            TooltipWatcher.StartOpeningTooltip.Remove(this);
        }

        public async void CloseTooltip()
        {
            TooltipWatcher.StartClosingTooltip.Add(this);

            // Short grace period: if the pointer re-enters the tooltip or an open starts in the
            // meantime, the conditions below keep it open.
            await Task.Delay(200);

            if (!IsOpening && CanClose && !OnTooltip)
            {
                TooltipWatcher.OpenedTooltips.Remove(this);

                this.CanClose = true;

                if (DebugTooltips)
                {
                    if (_isTransitioning)
                    {
                        Debug.LogError("Closing tooltip while transitioning");
                    }
                }

                await Close(this, 0, false, true);
            }
            else
            {
                // Clearing IsOpening here makes any OpenTooltip still waiting on its delay skip
                // the open.
                IsOpening = false;
            }

            TooltipWatcher.StartClosingTooltip.Remove(this);
        }

        public string tooltipBody;

        public int textHash;

        /// <summary>
        /// The hash is taken from the untrimmed text, so "Hi\n" and "Hi" give different hashes but
        /// the same label text. The text must not be null, because GetHashCode is called on it.
        /// </summary>
        public void SetText(string text)
        {
            textHash = text.GetHashCode();
            text = text.TrimEnd(new char[] { ' ', '\n', '\r' });
            this._label.text = text;
            _label.MarkDirtyRepaint();

            tooltipBody = text;
        }
    }
}
