// Stand-in for Unity's UI Toolkit layout (UnityEngine.UIElements.VisualElement, UIElementsModule): a plain
// flex-like layout. Each displayed element takes its style width/height (pixels or percent of the parent's
// content box), stretches across its parent's cross axis otherwise (when placed; measured, it takes its
// content's size), sizes to its children along the main axis (a leaf is 100x20), shares free main-axis space
// by flexGrow, and is stacked after its previous siblings; absolute elements (inline or by a style sheet's
// class rule) sit at left/top. Hidden (display none) elements get an empty rect.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public partial class VisualElement
    {
        internal const float LeafWidth = 100f;
        internal const float LeafHeight = 20f;
        internal static Vector2 DefaultRootSize = new Vector2(1920, 1080);

        /// <summary>Position and size relative to the parent's top-left corner.</summary>
        public Rect layout
        {
            get
            {
                // Computed on demand whenever it is read after a change, so a new or just-restyled
                // element has its final rect at once; Unity lays out only during the panel's
                // update, and an element not laid out yet reports NaN.
                EnsureLayout();
                return _layout;
            }
        }

        public Rect contentRect
        {
            get
            {
                var l = layout;
                var rs = resolvedStyle;
                // Only padding is taken off; in Unity the content rect lies inside the border
                // widths as well.
                return new Rect(rs.paddingLeft, rs.paddingTop,
                    Math.Max(0, l.width - rs.paddingLeft - rs.paddingRight), Math.Max(0, l.height - rs.paddingTop - rs.paddingBottom));
            }
        }

        public Rect localBound => layout;

        /// <summary>The rect in panel coordinates: the parents' positions plus this layout and its translate.</summary>
        public Rect worldBound
        {
            get
            {
                var l = layout;
                var origin = LocalToWorld(Vector2.zero);
                return new Rect(origin.x, origin.y, l.width, l.height);
            }
        }

        public Vector2 LocalToWorld(Vector2 p)
        {
            for (var e = this; e != null; e = e._parent)
            {
                var l = e.layout;
                // Only translate is applied; rotate and scale, which Unity also folds into this
                // mapping, are ignored.
                var t = e.resolvedStyle.translate;
                p += new Vector2(l.x + t.x, l.y + t.y);
                if (e._parent?._parent is ScrollView sv && sv.contentContainer == e)
                {
                    p -= sv.scrollOffset;
                }
            }
            return p;
        }

        public Vector2 WorldToLocal(Vector2 p) => p - LocalToWorld(Vector2.zero);

        public Rect LocalToWorld(Rect r)
        {
            var o = LocalToWorld(r.position);
            return new Rect(o.x, o.y, r.width, r.height);
        }

        public Rect WorldToLocal(Rect r)
        {
            var o = WorldToLocal(r.position);
            return new Rect(o.x, o.y, r.width, r.height);
        }

        public virtual bool ContainsPoint(Vector2 localPoint)
        {
            var l = layout;
            return localPoint.x >= 0 && localPoint.y >= 0 && localPoint.x <= l.width && localPoint.y <= l.height;
        }

        public virtual bool Overlaps(Rect rectangle) => worldBound.Overlaps(rectangle);

        private void EnsureLayout()
        {
            var root = this;
            while (root._parent != null) root = root._parent;
            if (root._layoutVersion == LayoutVersion) return;
            var size = (root.panel as Panel)?.Size ?? DefaultRootSize;
            var s = root.style;
            var w = s.width.keyword == StyleKeyword.Undefined ? s.width.value.Resolve(size.x) : size.x;
            var h = s.height.keyword == StyleKeyword.Undefined ? s.height.value.Resolve(size.y) : size.y;
            root.Arrange(new Rect(0, 0, w, h));
        }

        private static bool Set(StyleLength l) => l.keyword == StyleKeyword.Undefined;
        private static float Px(StyleLength l, float reference) => Set(l) ? l.value.Resolve(reference) : 0f;
        private static float Num(StyleFloat f, float fallback) => f.keyword == StyleKeyword.Undefined ? f.value : fallback;

        private bool IsRow
        {
            get
            {
                var d = style.flexDirection;
                return d.keyword == StyleKeyword.Undefined && (d.value == FlexDirection.Row || d.value == FlexDirection.RowReverse);
            }
        }

        private bool IsAbsolute
        {
            get
            {
                var position = StyleSheet.For(this, nameof(IStyle.position)).position;
                return position.keyword == StyleKeyword.Undefined && position.value == Position.Absolute;
            }
        }
        private bool IsHidden => style.display.keyword == StyleKeyword.Undefined && style.display.value == DisplayStyle.None;

        private static float Clamp(float v, StyleLength min, StyleLength max, float reference)
        {
            if (Set(max)) v = Math.Min(v, max.value.Resolve(reference));
            if (Set(min)) v = Math.Max(v, min.value.Resolve(reference));
            return Math.Max(0, v);
        }

        /// <summary>The size this element asks for inside a content box of the given size.</summary>
        private Vector2 Measure(float availW, float availH)
        {
            var s = style;
            float w, h;
            Vector2? content = null;
            if (Set(s.width)) w = s.width.value.Resolve(availW);
            else w = (content = ContentSize(availW, availH)).Value.x;
            if (Set(s.height)) h = s.height.value.Resolve(availH);
            else h = (content ?? ContentSize(w, availH)).y;
            return new Vector2(Clamp(w, s.minWidth, s.maxWidth, availW), Clamp(h, s.minHeight, s.maxHeight, availH));
        }

        /// <summary>The size of the children stacked along this element's direction, plus padding; a leaf is 100x20.</summary>
        private Vector2 ContentSize(float availW, float availH)
        {
            var s = style;
            float padW = Px(s.paddingLeft, availW) + Px(s.paddingRight, availW);
            float padH = Px(s.paddingTop, availW) + Px(s.paddingBottom, availW);
            bool row = IsRow;
            float main = 0, cross = 0;
            bool any = false;
            foreach (var c in _children.ToArray())
            {
                if (c.IsHidden || c.IsAbsolute) continue;
                any = true;
                var cs = c.Measure(Math.Max(0, availW - padW), Math.Max(0, availH - padH));
                var m = c.style;
                if (row)
                {
                    main += cs.x + Px(m.marginLeft, availW) + Px(m.marginRight, availW);
                    cross = Math.Max(cross, cs.y + Px(m.marginTop, availW) + Px(m.marginBottom, availW));
                }
                else
                {
                    main += cs.y + Px(m.marginTop, availW) + Px(m.marginBottom, availW);
                    cross = Math.Max(cross, cs.x + Px(m.marginLeft, availW) + Px(m.marginRight, availW));
                }
            }
            // With no displayed in-flow children an element asks for 100x20, text elements
            // included; in Unity such an element with no set size is 0 by 0, and text is measured
            // from its font.
            if (!any) return new Vector2(LeafWidth, LeafHeight);
            return row ? new Vector2(main + padW, cross + padH) : new Vector2(cross + padW, main + padH);
        }

        /// <summary>Gives this element its rect and lays out its children inside it.</summary>
        private void Arrange(Rect rect)
        {
            _layout = rect;
            _layoutVersion = LayoutVersion;
            var s = style;
            float padL = Px(s.paddingLeft, rect.width), padT = Px(s.paddingTop, rect.width);
            float cw = Math.Max(0, rect.width - padL - Px(s.paddingRight, rect.width));
            float ch = Math.Max(0, rect.height - padT - Px(s.paddingBottom, rect.width));
            bool row = IsRow;
            var flow = new List<(VisualElement e, Vector2 size)>();
            float used = 0, grow = 0;
            foreach (var c in _children.ToArray())
            {
                if (c.IsHidden)
                {
                    c.Arrange(new Rect(0, 0, 0, 0));
                    continue;
                }
                var size = c.Measure(cw, ch);
                if (c.IsAbsolute)
                {
                    StyleLength left = StyleSheet.For(c, nameof(IStyle.left)).left, right = StyleSheet.For(c, nameof(IStyle.right)).right;
                    StyleLength top = StyleSheet.For(c, nameof(IStyle.top)).top, bottom = StyleSheet.For(c, nameof(IStyle.bottom)).bottom;
                    float x = Set(left) ? left.value.Resolve(rect.width) : Set(right) ? rect.width - right.value.Resolve(rect.width) - size.x : padL;
                    float y = Set(top) ? top.value.Resolve(rect.height) : Set(bottom) ? rect.height - bottom.value.Resolve(rect.height) - size.y : padT;
                    c.Arrange(new Rect(x, y, size.x, size.y));
                    continue;
                }
                flow.Add((c, size));
                var m = c.style;
                used += row ? size.x + Px(m.marginLeft, cw) + Px(m.marginRight, cw) : size.y + Px(m.marginTop, cw) + Px(m.marginBottom, cw);
                grow += Num(m.flexGrow, 0);
            }
            // Overflow is never taken back: children keep their measured size past the box, where
            // Unity shrinks them by flexShrink (1 by default); justifyContent and alignItems are
            // not read, so placement always follows Unity's defaults.
            float free = Math.Max(0, (row ? cw : ch) - used);
            float pos = row ? padL : padT;
            foreach (var (c, size0) in flow)
            {
                var m = c.style;
                var size = size0;
                var g = Num(m.flexGrow, 0);
                if (grow > 0 && g > 0)
                {
                    if (row && !Set(m.width)) size.x += free * g / grow;
                    if (!row && !Set(m.height)) size.y += free * g / grow;
                }
                float ml = Px(m.marginLeft, cw), mt = Px(m.marginTop, cw);
                float relX = Set(m.left) ? m.left.value.Resolve(cw) : 0, relY = Set(m.top) ? m.top.value.Resolve(ch) : 0;
                // Children stretch across the cross axis when placed (measured, they take their content's size).
                if (row && !Set(m.height)) size.y = Clamp(ch - mt - Px(m.marginBottom, cw), m.minHeight, m.maxHeight, ch);
                if (!row && !Set(m.width)) size.x = Clamp(cw - ml - Px(m.marginRight, cw), m.minWidth, m.maxWidth, cw);
                if (row)
                {
                    c.Arrange(new Rect(pos + ml + relX, padT + mt + relY, size.x, size.y));
                    pos += ml + size.x + Px(m.marginRight, cw);
                }
                else
                {
                    c.Arrange(new Rect(padL + ml + relX, pos + mt + relY, size.x, size.y));
                    pos += mt + size.y + Px(m.marginBottom, cw);
                }
            }
        }
    }
}
