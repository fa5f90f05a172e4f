// Stand-in helper (no Unity counterpart): what the Player uses to play the user's mouse and keyboard on
// UI Toolkit elements. A click goes to the deepest pickable element of the element at its centre (the part the
// user aims at, even where the plain layout lays another element over it; else to the element itself) as pointer
// and mouse down, up and click events (the press moving the keyboard focus there); a drag presses on one element and moves to and releases on another.
namespace UnityEngine.UIElements.StandIn
{
    public static class UIInput
    {
        /// <summary>Presses and releases the pointer on the element's centre.</summary>
        public static void Click(VisualElement element, int button = 0, int clickCount = 1)
        {
            if (element == null) return;
            var center = element.worldBound.center;
            var target = Target(element);
            Send(target, PointerDownEvent.GetPooled(center, button, clickCount));
            Send(target, MouseDownEvent.GetPooled(PointerDownEvent.GetPooled(center, button, clickCount)));
            // The press takes the keyboard focus to what it lands on, away from a text field typed in before.
            if (target.canGrabFocus) target.Focus(); else target.focusController.focusedElement?.Blur();
            Send(target, PointerUpEvent.GetPooled(center, button, clickCount));
            Send(target, MouseUpEvent.GetPooled(PointerUpEvent.GetPooled(center, button, clickCount)));
            Send(target, ClickEvent.GetPooled(center, button, clickCount));
        }

        /// <summary>Presses the pointer on one element's centre, moves it to another's and releases it there.</summary>
        public static void Drag(VisualElement from, VisualElement to)
        {
            Send(Target(from), PointerDownEvent.GetPooled(from.worldBound.center));
            Send(Target(to), PointerMoveEvent.GetPooled(to.worldBound.center));
            Send(Target(to), PointerUpEvent.GetPooled(to.worldBound.center));
        }

        /// <summary>The pointer enters the element, as it does on its way to a press.</summary>
        public static void Enter(VisualElement element) => Send(element, PointerEnterEvent.GetPooled(element.worldBound.center));

        /// <summary>Presses the pointer on the element's centre; the element keeps the pointer (a capture).</summary>
        public static void Press(VisualElement element) => Send(element, PointerDownEvent.GetPooled(element.worldBound.center));

        /// <summary>Moves the pressed pointer to a panel position; the element that took the press gets the move.</summary>
        public static void Move(VisualElement pressed, Vector2 position) => Send(pressed, PointerMoveEvent.GetPooled(position));

        /// <summary>Releases the pointer at a panel position; the element that took the press gets the release.</summary>
        public static void Release(VisualElement pressed, Vector2 position) => Send(pressed, PointerUpEvent.GetPooled(position));

        /// <summary>The deepest pickable element of the element (itself or inside it) at its centre, else the element.</summary>
        private static VisualElement Target(VisualElement element) => Panel.PickIn(element, element.worldBound.center, null) ?? element;

        /// <summary>Types text into a text field (the element or the first TextField inside it), as the user's edit.</summary>
        public static bool Type(VisualElement element, string text)
        {
            var field = element as TextField ?? element?.Q<TextField>();
            if (field == null || field.isReadOnly || !field.enabledInHierarchy) return false;
            field.Focus();
            field.value = text;
            return true;
        }

        /// <summary>Presses and releases a key on the element.</summary>
        public static void Key(VisualElement target, KeyCode keyCode, char character = '\0')
        {
            if (target == null) return;
            Send(target, KeyDownEvent.GetPooled(character, keyCode));
            Send(target, KeyUpEvent.GetPooled(character, keyCode));
        }

        private static void Send(VisualElement target, EventBase e)
        {
            using (e)
            {
                e.target = target;
                target.SendEvent(e);
            }
        }
    }
}
