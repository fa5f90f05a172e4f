// Stand-in for Unity's UnityEngine.UIElements.ScrollView and Scroller (UIElementsModule): children go in
// the content container inside a viewport; scrollOffset shifts the content (kept within its size).
using System;

namespace UnityEngine.UIElements
{
    public class Scroller : VisualElement
    {
        public Scroller() : this(0, 100, null) { }

        public Scroller(float lowValue, float highValue, Action<float> valueChanged, SliderDirection direction = SliderDirection.Vertical)
        {
            AddToClassList("unity-scroller");
            slider = new Slider(lowValue, highValue, direction) { name = "unity-slider" };
            hierarchy.Add(slider);
            if (valueChanged != null) this.valueChanged += valueChanged;
            slider.RegisterValueChangedCallback(e => this.valueChanged?.Invoke(e.newValue));
        }

        public event Action<float> valueChanged;
        public Slider slider { get; }
        public float lowValue { get => slider.lowValue; set => slider.lowValue = value; }
        public float highValue { get => slider.highValue; set => slider.highValue = value; }
        public float value { get => slider.value; set => slider.value = value; }
    }

    public class ScrollView : VisualElement
    {
        private readonly VisualElement _content;
        private Vector2 _scrollOffset;

        public enum TouchScrollBehavior { Unrestricted, Elastic, Clamped }

        public ScrollView() : this(ScrollViewMode.Vertical) { }

        public ScrollView(ScrollViewMode scrollViewMode)
        {
            AddToClassList("unity-scroll-view");
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            contentViewport.style.flexGrow = 1;
            contentViewport.style.overflow = Overflow.Hidden;
            _content = new VisualElement { name = "unity-content-container" };
            contentViewport.Add(_content);
            hierarchy.Add(contentViewport);
            verticalScroller = new Scroller(0, 0, v => scrollOffset = new Vector2(scrollOffset.x, v)) { name = "unity-scroller--vertical" };
            horizontalScroller = new Scroller(0, 0, v => scrollOffset = new Vector2(v, scrollOffset.y), SliderDirection.Horizontal) { name = "unity-scroller--horizontal" };
            verticalScroller.style.display = DisplayStyle.None;
            horizontalScroller.style.display = DisplayStyle.None;
            hierarchy.Add(verticalScroller);
            hierarchy.Add(horizontalScroller);
            mode = scrollViewMode;
        }

        public override VisualElement contentContainer => _content;
        public VisualElement contentViewport { get; }
        public Scroller verticalScroller { get; }
        public Scroller horizontalScroller { get; }
        /// <summary>
        /// Setting mode here only stores it; layout and scrollers stay as they are. Unity's setter
        /// switches the content's direction and the scroll view's USS classes.
        /// </summary>
        public ScrollViewMode mode { get; set; }
        /// <summary>
        /// Both scrollers stay hidden here whatever these values are. Unity's shows or hides each
        /// scroller by its visibility setting and by whether the content overflows.
        /// </summary>
        public ScrollerVisibility verticalScrollerVisibility { get; set; }
        public ScrollerVisibility horizontalScrollerVisibility { get; set; }
        public TouchScrollBehavior touchScrollBehavior { get; set; } = TouchScrollBehavior.Clamped;
        /// <summary>
        /// No wheel event is handled here, so this size is only stored. Unity's scrolls by it on
        /// each wheel step.
        /// </summary>
        public float mouseWheelScrollSize { get; set; } = 18f;
        public float elasticity { get; set; } = 0.1f;
        public float scrollDecelerationRate { get; set; } = 0.135f;

        /// <summary>How far the content is scrolled, within 0 and the content's overflow of the viewport.</summary>
        public Vector2 scrollOffset
        {
            get => _scrollOffset;
            set
            {
                var maxX = Math.Max(0, _content.layout.width - contentViewport.layout.width);
                var maxY = Math.Max(0, _content.layout.height - contentViewport.layout.height);
                var clamped = new Vector2(Math.Clamp(value.x, 0, maxX), Math.Clamp(value.y, 0, maxY));
                if (clamped == _scrollOffset) return;
                _scrollOffset = clamped;
                verticalScroller.slider.highValue = maxY;
                horizontalScroller.slider.highValue = maxX;
                verticalScroller.slider.SetValueWithoutNotify(clamped.y);
                horizontalScroller.slider.SetValueWithoutNotify(clamped.x);
            }
        }

        /// <summary>Scrolls so that the child's top-left corner is in view.</summary>
        public void ScrollTo(VisualElement child)
        {
            if (child == null || !_content.Contains(child)) return;
            var local = child.LocalToWorld(Vector2.zero) - _content.LocalToWorld(Vector2.zero);
            var view = contentViewport.layout;
            var offset = scrollOffset;
            if (local.y < 0 || local.y + child.layout.height > view.height) offset.y += local.y;
            if (local.x < 0 || local.x + child.layout.width > view.width) offset.x += local.x;
            scrollOffset = offset;
        }
    }
}
