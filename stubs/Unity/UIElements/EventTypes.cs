// Stand-in for Unity's UI Toolkit event types (UnityEngine.UIElements, UIElementsModule): pointer, mouse,
// wheel, key, focus, panel, transition, change and navigation events the program registers or sends.
using System;

namespace UnityEngine.UIElements
{
    public interface IPointerEvent
    {
        int pointerId { get; }
        string pointerType { get; }
        Vector3 position { get; }
        Vector3 localPosition { get; }
        Vector3 deltaPosition { get; }
        int button { get; }
        int pressedButtons { get; }
        int clickCount { get; }
    }

    public interface IMouseEvent
    {
        Vector2 mousePosition { get; }
        Vector2 localMousePosition { get; }
        Vector2 mouseDelta { get; }
        int button { get; }
        int clickCount { get; }
    }

    public static class PointerId
    {
        public static readonly int mousePointerId = 0;
        public static readonly int touchPointerIdBase = 1;
    }

    public static class PointerType
    {
        public static readonly string mouse = "mouse";
        public static readonly string touch = "touch";
        public static readonly string pen = "pen";
    }

    internal static class EventPositions
    {
        public static Vector2 ToLocal(IEventHandler handler, Vector2 world)
        {
            return handler is VisualElement ve ? ve.WorldToLocal(world) : world;
        }
    }

    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int pointerId { get; set; }
        public string pointerType { get; set; } = PointerType.mouse;
        public Vector3 position { get; set; }
        public Vector3 localPosition => EventPositions.ToLocal(currentTarget ?? target, position);
        public Vector3 deltaPosition { get; set; }
        public int button { get; set; }
        public int pressedButtons { get; set; }
        public int clickCount { get; set; }

        /// <summary>An event for a touch: its position is taken as a panel position.</summary>
        public static T GetPooled(Touch touch, int modifiers = 0)
        {
            // The modifiers argument is ignored here, so the event carries no modifier keys,
            // unlike Unity, where it sets the event's modifiers. Other touch data such as pressure
            // and radius is not copied either.
            var e = GetPooled();
            e.pointerId = PointerId.touchPointerIdBase + touch.fingerId;
            e.pointerType = PointerType.touch;
            e.position = touch.position;
            e.deltaPosition = touch.deltaPosition;
            e.button = 0;
            e.pressedButtons = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ? 0 : 1;
            e.clickCount = touch.tapCount;
            return e;
        }

        public static T GetPooled(IPointerEvent other)
        {
            var e = GetPooled();
            if (other != null)
            {
                e.pointerId = other.pointerId;
                e.pointerType = other.pointerType;
                e.position = other.position;
                e.deltaPosition = other.deltaPosition;
                e.button = other.button;
                e.pressedButtons = other.pressedButtons;
                e.clickCount = other.clickCount;
            }
            return e;
        }

        /// <summary>Stand-in helper: a mouse pointer event at a panel position.</summary>
        public static T GetPooled(Vector2 panelPosition, int button = 0, int clickCount = 1)
        {
            var e = GetPooled();
            e.position = panelPosition;
            e.button = button;
            e.clickCount = clickCount;
            return e;
        }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class PointerCancelEvent : PointerEventBase<PointerCancelEvent> { }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }
    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { public override bool bubbles => false; }
    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { public override bool bubbles => false; }
    public sealed class PointerOverEvent : PointerEventBase<PointerOverEvent> { }
    public sealed class PointerOutEvent : PointerEventBase<PointerOutEvent> { }

    public abstract class PointerCaptureEventBase<T> : EventBase<T> where T : PointerCaptureEventBase<T>, new()
    {
        public IEventHandler relatedTarget { get; set; }
        public int pointerId { get; set; }
        public static T GetPooled(IEventHandler target, IEventHandler related, int pointerId)
        {
            var e = GetPooled();
            e.target = target;
            e.relatedTarget = related;
            e.pointerId = pointerId;
            return e;
        }
    }

    public sealed class PointerCaptureEvent : PointerCaptureEventBase<PointerCaptureEvent> { }
    public sealed class PointerCaptureOutEvent : PointerCaptureEventBase<PointerCaptureOutEvent> { }

    public abstract class MouseEventBase<T> : EventBase<T>, IMouseEvent where T : MouseEventBase<T>, new()
    {
        public Vector2 mousePosition { get; set; }
        public Vector2 localMousePosition => EventPositions.ToLocal(currentTarget ?? target, mousePosition);
        public Vector2 mouseDelta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }

        public static T GetPooled(IPointerEvent pointerEvent)
        {
            var e = GetPooled();
            if (pointerEvent != null)
            {
                e.mousePosition = pointerEvent.position;
                e.mouseDelta = pointerEvent.deltaPosition;
                e.button = pointerEvent.button;
                e.clickCount = pointerEvent.clickCount;
            }
            return e;
        }
    }

    public sealed class MouseDownEvent : MouseEventBase<MouseDownEvent> { }
    public sealed class MouseUpEvent : MouseEventBase<MouseUpEvent> { }
    public sealed class MouseMoveEvent : MouseEventBase<MouseMoveEvent> { }
    public sealed class MouseEnterEvent : MouseEventBase<MouseEnterEvent> { public override bool bubbles => false; }
    public sealed class MouseLeaveEvent : MouseEventBase<MouseLeaveEvent> { public override bool bubbles => false; }

    public sealed class WheelEvent : MouseEventBase<WheelEvent>
    {
        public Vector3 delta { get; set; }
        public static WheelEvent GetPooled(Vector3 delta, Vector2 mousePosition)
        {
            var e = GetPooled();
            e.delta = delta;
            e.mousePosition = mousePosition;
            return e;
        }
    }

    public abstract class KeyboardEventBase<T> : EventBase<T> where T : KeyboardEventBase<T>, new()
    {
        public char character { get; set; }
        public KeyCode keyCode { get; set; }
        /// <summary>
        /// The modifiers argument is ignored here, so a key event never reports Shift, Ctrl or Alt
        /// as held, unlike Unity, where it sets the event's modifiers.
        /// </summary>
        public static T GetPooled(char c, KeyCode keyCode, int modifiers = 0)
        {
            var e = GetPooled();
            e.character = c;
            e.keyCode = keyCode;
            return e;
        }
    }

    public sealed class KeyDownEvent : KeyboardEventBase<KeyDownEvent> { }
    public sealed class KeyUpEvent : KeyboardEventBase<KeyUpEvent> { }

    public abstract class FocusEventBase<T> : EventBase<T> where T : FocusEventBase<T>, new()
    {
        public Focusable relatedTarget { get; set; }
        public static T GetPooled(IEventHandler target, Focusable related)
        {
            var e = GetPooled();
            e.target = target;
            e.relatedTarget = related;
            return e;
        }
    }

    public sealed class FocusInEvent : FocusEventBase<FocusInEvent> { }
    public sealed class FocusOutEvent : FocusEventBase<FocusOutEvent> { }
    public sealed class FocusEvent : FocusEventBase<FocusEvent> { public override bool bubbles => false; }
    public sealed class BlurEvent : FocusEventBase<BlurEvent> { public override bool bubbles => false; }

    public abstract class PanelChangedEventBase<T> : EventBase<T> where T : PanelChangedEventBase<T>, new()
    {
        public IPanel originPanel { get; set; }
        public IPanel destinationPanel { get; set; }
        public override bool bubbles => false;
        public override bool tricklesDown => false;
        public static T GetPooled(IPanel origin, IPanel destination)
        {
            var e = GetPooled();
            e.originPanel = origin;
            e.destinationPanel = destination;
            return e;
        }
    }

    public sealed class AttachToPanelEvent : PanelChangedEventBase<AttachToPanelEvent> { }
    public sealed class DetachFromPanelEvent : PanelChangedEventBase<DetachFromPanelEvent> { }

    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public Rect oldRect { get; set; }
        public Rect newRect { get; set; }
        public override bool bubbles => false;
    }

    public abstract class TransitionEventBase<T> : EventBase<T> where T : TransitionEventBase<T>, new()
    {
        public double elapsedTime { get; set; }
    }

    public sealed class TransitionRunEvent : TransitionEventBase<TransitionRunEvent> { }
    public sealed class TransitionStartEvent : TransitionEventBase<TransitionStartEvent> { }
    public sealed class TransitionEndEvent : TransitionEventBase<TransitionEndEvent> { }
    public sealed class TransitionCancelEvent : TransitionEventBase<TransitionCancelEvent> { }

    public interface IChangeEvent
    {
    }

    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>, IChangeEvent
    {
        public T previousValue { get; protected set; }
        public T newValue { get; protected set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            var e = GetPooled();
            e.previousValue = previousValue;
            e.newValue = newValue;
            return e;
        }
    }

    public sealed class InputEvent : EventBase<InputEvent>
    {
        public string previousData { get; set; }
        public string newData { get; set; }
    }

    public abstract class NavigationEventBase<T> : EventBase<T> where T : NavigationEventBase<T>, new()
    {
    }

    public class NavigationSubmitEvent : NavigationEventBase<NavigationSubmitEvent> { }
    public class NavigationCancelEvent : NavigationEventBase<NavigationCancelEvent> { }
}
