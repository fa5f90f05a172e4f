// Stand-in for Unity's UnityEngine.UIElements.DropdownMenu, DropdownMenuItem, DropdownMenuAction,
// DropdownMenuSeparator and DropdownMenuEventInfo (UIElementsModule): a list of actions with names,
// status callbacks and user data; the program's own dropdown shows them and runs Execute.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class DropdownMenuEventInfo
    {
        public DropdownMenuEventInfo(EventBase e)
        {
            if (e is IMouseEvent m)
            {
                mousePosition = m.mousePosition;
                localMousePosition = m.localMousePosition;
            }
            else if (e is IPointerEvent p)
            {
                mousePosition = p.position;
                localMousePosition = p.localPosition;
            }
        }

        public Vector2 mousePosition { get; }
        public Vector2 localMousePosition { get; }
    }

    public abstract class DropdownMenuItem
    {
    }

    public class DropdownMenuSeparator : DropdownMenuItem
    {
        public DropdownMenuSeparator(string subMenuPath) { this.subMenuPath = subMenuPath; }
        public string subMenuPath { get; }
    }

    public class DropdownMenuAction : DropdownMenuItem
    {
        [Flags]
        public enum Status { None = 0, Normal = 1, Disabled = 2, Checked = 4, Hidden = 8 }

        private readonly Action<DropdownMenuAction> _actionCallback;
        private readonly Func<DropdownMenuAction, Status> _actionStatusCallback;

        public DropdownMenuAction(string actionName, Action<DropdownMenuAction> actionCallback,
            Func<DropdownMenuAction, Status> actionStatusCallback, object userData = null)
        {
            name = actionName;
            _actionCallback = actionCallback;
            _actionStatusCallback = actionStatusCallback;
            this.userData = userData;
            UpdateActionStatus(null);
        }

        public static Status AlwaysEnabled(DropdownMenuAction a) => Status.Normal;
        public static Status AlwaysDisabled(DropdownMenuAction a) => Status.Disabled;

        public string name { get; }
        public Status status { get; private set; }
        public DropdownMenuEventInfo eventInfo { get; private set; }
        public object userData { get; private set; }

        public void UpdateActionStatus(DropdownMenuEventInfo eventInfo)
        {
            this.eventInfo = eventInfo;
            status = _actionStatusCallback?.Invoke(this) ?? Status.Hidden;
        }

        /// <summary>Runs the action's callback when it is enabled.</summary>
        public void Execute()
        {
            // Disabled or Hidden status skips the callback here, unlike Unity, whose Execute runs
            // the callback whatever the status is.
            if (_actionCallback != null && (status & (Status.Disabled | Status.Hidden)) == 0)
            {
                _actionCallback(this);
            }
        }
    }

    public class DropdownMenu
    {
        private readonly List<DropdownMenuItem> _items = new List<DropdownMenuItem>();

        public List<DropdownMenuItem> MenuItems() => _items;

        public void AppendAction(string actionName, Action<DropdownMenuAction> handler,
            Func<DropdownMenuAction, DropdownMenuAction.Status> actionStatusCallback, object userData = null)
            => _items.Add(new DropdownMenuAction(actionName, handler, actionStatusCallback, userData));

        public void AppendAction(string actionName, Action<DropdownMenuAction> handler,
            DropdownMenuAction.Status status = DropdownMenuAction.Status.Normal)
            => AppendAction(actionName, handler, _ => status);

        public void InsertAction(int atIndex, string actionName, Action<DropdownMenuAction> handler,
            Func<DropdownMenuAction, DropdownMenuAction.Status> actionStatusCallback, object userData = null)
            => _items.Insert(atIndex, new DropdownMenuAction(actionName, handler, actionStatusCallback, userData));

        public void AppendSeparator(string subMenuPath = null)
        {
            if (_items.Count > 0 && !(_items[_items.Count - 1] is DropdownMenuSeparator))
            {
                _items.Add(new DropdownMenuSeparator(subMenuPath ?? string.Empty));
            }
        }

        public void RemoveItemAt(int index) => _items.RemoveAt(index);

        /// <summary>Asks each action for its status again, as before the menu is shown.</summary>
        public void PrepareForDisplay(EventBase e)
        {
            var info = e != null ? new DropdownMenuEventInfo(e) : null;
            foreach (var item in _items)
            {
                if (item is DropdownMenuAction a) a.UpdateActionStatus(info);
            }
        }
    }
}
