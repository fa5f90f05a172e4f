// Stand-in for Unity's UI Toolkit panel (UnityEngine.UIElements.IPanel, FocusController, Focusable;
// UIElementsModule): a panel holds a visual tree, picks the deepest displayed, visible and enabled pickable element
// under a point (a disabled one lets the pointer through, as Unity's) and keeps the focused element.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum ContextType { Player, Editor }

    public interface IPanel
    {
        VisualElement visualTree { get; }
        FocusController focusController { get; }
        ContextType contextType { get; }
        VisualElement Pick(Vector2 point);
        VisualElement PickAll(Vector2 point, List<VisualElement> picked);
    }

    /// <summary>A panel: its root element fills the panel's size.</summary>
    internal sealed class Panel : IPanel
    {
        private static Panel _default;

        public Panel(string name)
        {
            focusController = new FocusController();
            visualTree = new VisualElement { name = name, pickingMode = PickingMode.Ignore };
            visualTree.SetPanelAsRoot(this);
        }

        /// <summary>The panel of documents that have no PanelSettings.</summary>
        internal static Panel Default => _default ??= new Panel("DefaultPanel");

        public Vector2 Size = VisualElement.DefaultRootSize;
        public VisualElement visualTree { get; }
        public FocusController focusController { get; }
        public ContextType contextType => ContextType.Player;

        public VisualElement Pick(Vector2 point) => PickIn(visualTree, point, null);

        public VisualElement PickAll(Vector2 point, List<VisualElement> picked) => PickIn(visualTree, point, picked);

        internal static VisualElement PickIn(VisualElement e, Vector2 point, List<VisualElement> all)
        {
            if (e.resolvedStyle.display == DisplayStyle.None)
            {
                return null;
            }
            VisualElement found = null;
            var children = e.hierarchy.Children() as VisualElement[];
            for (int i = children.Length - 1; i >= 0; i--)
            {
                var hit = PickIn(children[i], point, all);
                if (hit != null && found == null)
                {
                    found = hit;
                    if (all == null) return found;
                }
            }
            bool self = e.pickingMode == PickingMode.Position && e.visible && e.enabledInHierarchy && e.worldBound.Contains(point);
            if (self) all?.Add(e);
            return found ?? (self ? e : null);
        }
    }

    public class FocusController
    {
        public Focusable focusedElement { get; private set; }

        internal void SwitchFocus(Focusable next)
        {
            var previous = focusedElement;
            if (previous == next) return;
            focusedElement = next;
            if (previous != null)
            {
                using (var e = FocusOutEvent.GetPooled(previous, next)) previous.SendEvent(e);
                using (var e = BlurEvent.GetPooled(previous, next)) previous.SendEvent(e);
            }
            if (next != null)
            {
                using (var e = FocusInEvent.GetPooled(next, previous)) next.SendEvent(e);
                using (var e = FocusEvent.GetPooled(next, previous)) next.SendEvent(e);
            }
        }
    }

    /// <summary>An element that can take the keyboard focus.</summary>
    public abstract class Focusable : CallbackEventHandler
    {
        private static readonly FocusController Detached = new FocusController();

        public virtual bool focusable { get; set; } = true;
        public int tabIndex { get; set; }
        public bool delegatesFocus { get; set; }
        public virtual bool canGrabFocus => focusable && (this as VisualElement)?.enabledInHierarchy != false;
        public virtual FocusController focusController => (this as VisualElement)?.panel?.focusController ?? Detached;

        public virtual void Focus()
        {
            // delegatesFocus is ignored here, so the element itself always takes the focus.
            // Unity's hands the focus on to its first focusable child when delegatesFocus is set.
            if (canGrabFocus) focusController.SwitchFocus(this);
        }

        public virtual void Blur()
        {
            if (focusController.focusedElement == this) focusController.SwitchFocus(null);
        }
    }
}
