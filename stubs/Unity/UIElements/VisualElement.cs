// Stand-in for Unity's UnityEngine.UIElements.VisualElement (UIElementsModule): the element tree (name,
// classes, children, parent, contentContainer), inline and resolved style, enabled state, picking, focus,
// panel attach/detach events, scheduling and a plain layout for layout/worldBound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public interface ITransform
    {
        Vector3 position { get; set; }
        Quaternion rotation { get; set; }
        Vector3 scale { get; set; }
    }

    public partial class VisualElement : Focusable, ITransform
    {
        /// <summary>Bumped by every change of style or hierarchy; layouts older than it are computed again.</summary>
        internal static int LayoutVersion;

        private readonly List<VisualElement> _children = new List<VisualElement>();
        private readonly List<string> _classes = new List<string>();
        private InlineStyle _style;
        private ResolvedStyle _resolved;
        private VisualElement _parent;
        /// <summary>The element the child was added to (Add/Insert), whose contentContainer may hold it: Unity's parent.</summary>
        private VisualElement _logicalParent;
        private Rect _layout;
        private int _layoutVersion = -1;
        private Quaternion _rotation = Quaternion.identity;
        private string _tooltip;
        internal VisualElementScheduler Scheduler;
        internal List<StyleSheet> StyleSheetList;

        public VisualElement()
        {
            focusable = false;
        }

        public string name { get; set; }
        public string viewDataKey { get; set; }
        public object userData { get; set; }
        public PickingMode pickingMode { get; set; } = PickingMode.Position;
        public string tooltip { get => _tooltip ?? string.Empty; set => _tooltip = value; }
        public IStyle style => _style ??= new InlineStyle(this);
        public IResolvedStyle resolvedStyle => _resolved ??= new ResolvedStyle(this);
        public ITransform transform => this;
        public IPanel panel { get; private set; }
        public IVisualElementScheduler schedule => Scheduler ??= new VisualElementScheduler(this);
        public VisualElementStyleSheetSet styleSheets => new VisualElementStyleSheetSet(this);
        public Hierarchy hierarchy => new Hierarchy(this);
        public virtual VisualElement contentContainer => this;
        public VisualElement parent => _logicalParent;

        // ----- classes -----
        public IEnumerable<string> GetClasses() => _classes;
        public void ClearClassList() { _classes.Clear(); LayoutVersion++; }
        public bool ClassListContains(string cls) => _classes.Contains(cls);
        public void AddToClassList(string className)
        {
            if (!string.IsNullOrEmpty(className) && !_classes.Contains(className))
            {
                _classes.Add(className);
                ClassesChanged();
            }
        }
        public void RemoveFromClassList(string className) { if (_classes.Remove(className)) ClassesChanged(); }

        /// <summary>
        /// A class change may move the layout; and the stand-in draws no style transitions, so the transition a class
        /// change starts has ended at once: its end event is sent (it bubbles, as Unity's transition events do).
        /// </summary>
        private void ClassesChanged()
        {
            LayoutVersion++;
            using (var end = TransitionEndEvent.GetPooled())
            {
                end.target = this;
                SendEvent(end);
            }
        }
        public void ToggleInClassList(string className) => EnableInClassList(className, !ClassListContains(className));
        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className); else RemoveFromClassList(className);
        }

        // ----- enabled / visible -----
        public bool enabledSelf { get; private set; } = true;
        public bool enabledInHierarchy => enabledSelf && (_parent == null || _parent.enabledInHierarchy);
        public void SetEnabled(bool value)
        {
            enabledSelf = value;
            EnableInClassList("unity-disabled", !value);
        }
        public bool visible
        {
            get => resolvedStyle.visibility == Visibility.Visible;
            set => style.visibility = value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>True when this element and all its ancestors are displayed (display is not None).</summary>
        internal bool IsDisplayedInHierarchy()
        {
            for (var e = this; e != null; e = e._parent)
            {
                if (e.resolvedStyle.display == DisplayStyle.None)
                {
                    return false;
                }
            }
            return true;
        }

        internal virtual void OnStyleChanged(string property) { }

        /// <summary>
        /// This does nothing in this stub. In Unity it flags the element so its visuals are drawn
        /// again on the next repaint.
        /// </summary>
        public void MarkDirtyRepaint() { }

        // ----- children (through contentContainer) -----
        public void Add(VisualElement child)
        {
            var container = contentContainer;
            if (container == null)
            {
                throw new InvalidOperationException("You can't add directly to this VisualElement. Use hierarchy.Add() if you know what you're doing.");
            }
            if (container == this) hierarchy.Add(child); else container.Add(child);
            if (child != null) child._logicalParent = this;
        }

        public void Insert(int index, VisualElement element)
        {
            var container = contentContainer;
            if (container == this) hierarchy.Insert(index, element); else container?.Insert(index, element);
            if (element?._parent != null) element._logicalParent = this;
        }

        public void Remove(VisualElement element)
        {
            var container = contentContainer;
            if (container == this) hierarchy.Remove(element); else container?.Remove(element);
        }

        public void RemoveAt(int index)
        {
            var container = contentContainer;
            if (container == this) hierarchy.RemoveAt(index); else container?.RemoveAt(index);
        }

        public void Clear()
        {
            var container = contentContainer;
            if (container == this) hierarchy.Clear(); else container?.Clear();
        }

        public VisualElement ElementAt(int index) => this[index];
        public VisualElement this[int key] => contentContainer == this ? _children[key] : contentContainer[key];
        public int childCount => contentContainer == this ? _children.Count : contentContainer?.childCount ?? 0;
        public int IndexOf(VisualElement element) => contentContainer == this ? _children.IndexOf(element) : contentContainer?.IndexOf(element) ?? -1;
        public IEnumerable<VisualElement> Children() => contentContainer == this ? _children.ToArray() : contentContainer?.Children() ?? Array.Empty<VisualElement>();
        public void Sort(Comparison<VisualElement> comp)
        {
            if (contentContainer == this) hierarchy.Sort(comp); else contentContainer?.Sort(comp);
        }

        /// <summary>True when child is this element or one of its descendants.</summary>
        public bool Contains(VisualElement child)
        {
            for (var e = child; e != null; e = e._parent)
            {
                if (e == this)
                {
                    return true;
                }
            }
            return false;
        }

        public void RemoveFromHierarchy() => _parent?.hierarchy.Remove(this);
        public void BringToFront()
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Add(this);
            LayoutVersion++;
        }
        public void SendToBack()
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(0, this);
            LayoutVersion++;
        }
        public void PlaceBehind(VisualElement sibling) => MoveNextTo(sibling, 0);
        public void PlaceInFront(VisualElement sibling) => MoveNextTo(sibling, 1);
        private void MoveNextTo(VisualElement sibling, int offset)
        {
            if (_parent == null || sibling?._parent != _parent) return;
            _parent._children.Remove(this);
            _parent._children.Insert(_parent._children.IndexOf(sibling) + offset, this);
            LayoutVersion++;
        }

        public T GetFirstAncestorOfType<T>() where T : class
        {
            for (var e = _parent; e != null; e = e._parent)
            {
                if (e is T t) return t;
            }
            return null;
        }

        public T GetFirstOfType<T>() where T : class => this as T ?? GetFirstAncestorOfType<T>();

        // ----- hierarchy (the real children, whatever contentContainer is) -----
        public struct Hierarchy
        {
            private readonly VisualElement _owner;
            internal Hierarchy(VisualElement owner) { _owner = owner; }
            public VisualElement parent => _owner._parent;
            public int childCount => _owner._children.Count;
            public VisualElement this[int key] => _owner._children[key];
            public void Add(VisualElement child) => Insert(_owner._children.Count, child);
            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentNullException(nameof(child));
                if (child == _owner) throw new ArgumentException("Cannot insert VisualElement into itself");
                if (child._parent == _owner)
                {
                    var old = _owner._children.IndexOf(child);
                    _owner._children.RemoveAt(old);
                    if (old < index) index--;
                    _owner._children.Insert(Math.Min(index, _owner._children.Count), child);
                    LayoutVersion++;
                    return;
                }
                child.RemoveFromHierarchy();
                _owner._children.Insert(Math.Min(index, _owner._children.Count), child);
                child._parent = _owner;
                child._logicalParent = _owner;
                LayoutVersion++;
                child.SetPanel(_owner.panel);
            }
            public void Remove(VisualElement child)
            {
                if (child == null || child._parent != _owner) throw new ArgumentException("This VisualElement is not my child");
                RemoveAt(_owner._children.IndexOf(child));
            }
            public void RemoveAt(int index)
            {
                var child = _owner._children[index];
                _owner._children.RemoveAt(index);
                child._parent = null;
                child._logicalParent = null;
                LayoutVersion++;
                child.SetPanel(null);
            }
            public void Clear()
            {
                while (_owner._children.Count > 0) RemoveAt(_owner._children.Count - 1);
            }
            public int IndexOf(VisualElement element) => _owner._children.IndexOf(element);
            public VisualElement ElementAt(int index) => _owner._children[index];
            public IEnumerable<VisualElement> Children() => _owner._children.ToArray();
            public void Sort(Comparison<VisualElement> comp) { _owner._children.Sort(comp); LayoutVersion++; }
        }

        // ----- panel -----
        internal void SetPanel(IPanel newPanel)
        {
            if (panel == newPanel) return;
            var old = panel;
            if (old != null)
            {
                using (var e = DetachFromPanelEvent.GetPooled(old, newPanel)) { e.target = this; SendEvent(e); }
                if (old.focusController?.focusedElement == this) Blur();
            }
            panel = newPanel;
            foreach (var c in _children.ToArray()) c.SetPanel(newPanel);
            if (newPanel != null)
            {
                using (var e = AttachToPanelEvent.GetPooled(old, newPanel)) { e.target = this; SendEvent(e); }
            }
        }

        /// <summary>Makes this element the root of a panel's tree.</summary>
        internal void SetPanelAsRoot(IPanel p) => SetPanel(p);

        // ----- transform -----
        Vector3 ITransform.position
        {
            get => resolvedStyle.translate;
            set => style.translate = new Translate(value.x, value.y, value.z);
        }
        Quaternion ITransform.rotation { get => _rotation; set => _rotation = value; }
        Vector3 ITransform.scale
        {
            get => style.scale.keyword == StyleKeyword.Undefined ? style.scale.value.value : new Vector3(1, 1, 1);
            set => style.scale = new Scale(value);
        }
    }
}
