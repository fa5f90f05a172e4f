// Stand-in for Unity's UI Toolkit manipulators (UnityEngine.UIElements.IManipulator, Manipulator,
// MouseManipulator, PointerManipulator, Clickable, ManipulatorActivationFilter, pointer capture;
// UIElementsModule). Clickable fires its clicked event when a pointer goes down and then up inside its
// enabled target, or when the target gets a NavigationSubmitEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface IManipulator
    {
        VisualElement target { get; set; }
    }

    public abstract class Manipulator : IManipulator
    {
        private VisualElement _target;
        protected abstract void RegisterCallbacksOnTarget();
        protected abstract void UnregisterCallbacksFromTarget();

        public VisualElement target
        {
            get => _target;
            set
            {
                if (_target != null) UnregisterCallbacksFromTarget();
                _target = value;
                if (_target != null) RegisterCallbacksOnTarget();
            }
        }
    }

    public struct ManipulatorActivationFilter
    {
        public MouseButton button;
        public int clickCount;
        public bool Matches(IMouseEvent e) => e != null && e.button == (int)button && (clickCount == 0 || e.clickCount >= clickCount);
        public bool Matches(IPointerEvent e) => e != null && e.button == (int)button && (clickCount == 0 || e.clickCount >= clickCount);
    }

    public abstract class MouseManipulator : Manipulator
    {
        public List<ManipulatorActivationFilter> activators { get; } = new List<ManipulatorActivationFilter>();

        protected bool CanStartManipulation(IMouseEvent e)
        {
            if (activators.Count == 0) return true;
            foreach (var a in activators) if (a.Matches(e)) return true;
            return false;
        }

        /// <summary>
        /// Any non-null event may stop the manipulation here. Unity's also requires the event's
        /// button to match the activator that started it.
        /// </summary>
        protected bool CanStopManipulation(IMouseEvent e) => e != null;
    }

    public abstract class PointerManipulator : MouseManipulator
    {
        protected bool CanStartManipulation(IPointerEvent e)
        {
            if (activators.Count == 0) return true;
            foreach (var a in activators) if (a.Matches(e)) return true;
            return false;
        }

        protected bool CanStopManipulation(IPointerEvent e) => e != null;
    }

    public class Clickable : PointerManipulator
    {
        private readonly long _delay;
        private readonly long _interval;
        private bool _active;

        public event Action clicked;
        public event Action<EventBase> clickedWithEventInfo;

        public Clickable(Action handler)
        {
            clicked = handler;
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        public Clickable(Action<EventBase> handler)
        {
            clickedWithEventInfo = handler;
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        /// <summary>
        /// delay and interval are only stored here, and a held press still gives one click on
        /// release. Unity's Clickable with these arguments repeats clicked while the press is held:
        /// first after delay, then every interval milliseconds.
        /// </summary>
        public Clickable(Action handler, long delay, long interval) : this(handler)
        {
            _delay = delay;
            _interval = interval;
        }

        /// <summary>True while a press that started on the target is held.</summary>
        public bool active => _active;

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<PointerDownEvent>(OnPointerDown);
            target.RegisterCallback<PointerUpEvent>(OnPointerUp);
            target.RegisterCallback<NavigationSubmitEvent>(OnSubmit);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<PointerDownEvent>(OnPointerDown);
            target.UnregisterCallback<PointerUpEvent>(OnPointerUp);
            target.UnregisterCallback<NavigationSubmitEvent>(OnSubmit);
            _active = false;
        }

        private void OnPointerDown(PointerDownEvent evt)
        {
            if (!CanStartManipulation(evt) || !target.enabledInHierarchy) return;
            _active = true;
            target.CapturePointer(evt.pointerId);
            target.AddToClassList("unity-button--pressed");
            // As Unity's Clickable: the press is the button's, not its parents' (a list row holding it is not selected).
            evt.StopPropagation();
        }

        private void OnPointerUp(PointerUpEvent evt)
        {
            if (!_active) return;
            _active = false;
            target.ReleasePointer(evt.pointerId);
            target.RemoveFromClassList("unity-button--pressed");
            if (target.enabledInHierarchy && target.ContainsPoint(evt.localPosition))
            {
                Invoke(evt);
            }
            // As Unity's Clickable: the release is the button's too (a row header holding it does not fold).
            evt.StopPropagation();
        }

        private void OnSubmit(NavigationSubmitEvent evt)
        {
            if (target.enabledInHierarchy) Invoke(evt);
        }

        /// <summary>Runs the click handlers, as a completed press does.</summary>
        internal void Invoke(EventBase evt)
        {
            clicked?.Invoke();
            clickedWithEventInfo?.Invoke(evt);
        }
    }

    /// <remarks>Unity names this class VisualElementExtensions; the program has its own class of that name, so it is named apart here.</remarks>
    public static class ManipulatorExtensions
    {
        public static void AddManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null) manipulator.target = ele;
        }

        public static void RemoveManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null && manipulator.target == ele) manipulator.target = null;
        }
    }

    /// <summary>Which element holds each pointer: capture sends PointerCaptureEvent, release PointerCaptureOutEvent.</summary>
    public static class PointerCaptureHelper
    {
        private static readonly Dictionary<int, IEventHandler> Captures = new Dictionary<int, IEventHandler>();

        public static bool HasPointerCapture(this IEventHandler handler, int pointerId)
            => Captures.TryGetValue(pointerId, out var h) && h == handler;

        public static void CapturePointer(this IEventHandler handler, int pointerId)
        {
            Captures.TryGetValue(pointerId, out var old);
            if (old == handler) return;
            Captures[pointerId] = handler;
            if (old != null)
            {
                using (var e = PointerCaptureOutEvent.GetPooled(old, handler, pointerId)) old.SendEvent(e);
            }
            if (handler != null)
            {
                using (var e = PointerCaptureEvent.GetPooled(handler, old, pointerId)) handler.SendEvent(e);
            }
        }

        public static void ReleasePointer(this IEventHandler handler, int pointerId)
        {
            if (!HasPointerCapture(handler, pointerId)) return;
            Captures.Remove(pointerId);
            using (var e = PointerCaptureOutEvent.GetPooled(handler, null, pointerId)) handler.SendEvent(e);
        }

        /// <summary>
        /// The panel argument is ignored here, because every capture sits in one static table
        /// shared by all panels; Unity keeps captures per panel.
        /// </summary>
        public static IEventHandler GetCapturingElement(this IPanel panel, int pointerId)
            => Captures.TryGetValue(pointerId, out var h) ? h : null;
    }
}
