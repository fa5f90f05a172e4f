// Stand-in for Unity's UnityEngine.UIElements.BaseSlider<T>, Slider, SliderInt, MinMaxSlider and
// ProgressBar (UIElementsModule): values are kept within their limits; pressing or dragging a pointer on
// a slider sets the value from the pointer's place along the slider.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public abstract class BaseSlider<TValueType> : BaseField<TValueType> where TValueType : IComparable<TValueType>
    {
        private TValueType _low;
        private TValueType _high;
        private bool _dragging;

        protected BaseSlider(string label, TValueType start, TValueType end, SliderDirection direction, float pageSize)
            : base(label, new VisualElement { name = "unity-drag-container" })
        {
            AddToClassList("unity-base-slider");
            _low = start;
            _high = end;
            this.direction = direction;
            this.pageSize = pageSize;
            // The dragger is never moved here as the value changes. Unity's places it along the
            // track at the value's share of the range between lowValue and highValue.
            dragElement = new VisualElement { name = "unity-dragger", pickingMode = PickingMode.Ignore };
            dragElement.style.position = Position.Absolute;
            visualInput.Add(dragElement);
            RegisterCallback<PointerDownEvent>(OnPointerDown);
            RegisterCallback<PointerMoveEvent>(OnPointerMove);
            RegisterCallback<PointerUpEvent>(OnPointerUp);
        }

        public VisualElement dragElement { get; }
        public SliderDirection direction { get; set; }
        public virtual float pageSize { get; set; }
        public bool inverted { get; set; }
        /// <summary>
        /// This flag is only stored here; Unity's adds a text field beside the slider for typing
        /// the value.
        /// </summary>
        public bool showInputField { get; set; }

        public TValueType lowValue
        {
            get => _low;
            set { _low = value; SetValueWithoutNotify(this.value); }
        }

        public TValueType highValue
        {
            get => _high;
            set { _high = value; SetValueWithoutNotify(this.value); }
        }

        public override TValueType value
        {
            get => base.value;
            set => base.value = Clamp(value);
        }

        public override void SetValueWithoutNotify(TValueType newValue) => base.SetValueWithoutNotify(Clamp(newValue));

        private TValueType Clamp(TValueType v)
        {
            var min = _low.CompareTo(_high) <= 0 ? _low : _high;
            var max = _low.CompareTo(_high) <= 0 ? _high : _low;
            if (v.CompareTo(min) < 0) return min;
            if (v.CompareTo(max) > 0) return max;
            return v;
        }

        internal abstract TValueType Lerp(float t);

        private void SetFromPointer(Vector2 panelPosition)
        {
            var wb = visualInput.worldBound;
            float t = direction == SliderDirection.Horizontal
                ? (wb.width > 0 ? (panelPosition.x - wb.x) / wb.width : 0)
                : (wb.height > 0 ? (panelPosition.y - wb.y) / wb.height : 0);
            t = Mathf.Clamp01(t);
            if (inverted) t = 1 - t;
            value = Lerp(t);
        }

        private void OnPointerDown(PointerDownEvent evt)
        {
            if (!enabledInHierarchy) return;
            _dragging = true;
            this.CapturePointer(evt.pointerId);
            // A press here always sets the value from the pointer's place, whatever pageSize is.
            // With a pageSize above zero, Unity's press beside the dragger moves the value one
            // page toward the pointer instead.
            SetFromPointer(evt.position);
        }

        private void OnPointerMove(PointerMoveEvent evt)
        {
            if (_dragging) SetFromPointer(evt.position);
        }

        private void OnPointerUp(PointerUpEvent evt)
        {
            if (!_dragging) return;
            _dragging = false;
            this.ReleasePointer(evt.pointerId);
        }
    }

    public class Slider : BaseSlider<float>
    {
        public Slider() : this(null) { }
        public Slider(float start, float end, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0)
            : this(null, start, end, direction, pageSize) { }
        public Slider(string label, float start = 0, float end = 10, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0)
            : base(label, start, end, direction, pageSize)
        {
            AddToClassList("unity-slider");
        }

        internal override float Lerp(float t) => lowValue + (highValue - lowValue) * t;
    }

    public class SliderInt : BaseSlider<int>
    {
        public SliderInt() : this(null) { }
        public SliderInt(int start, int end, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0)
            : this(null, start, end, direction, pageSize) { }
        public SliderInt(string label, int start = 0, int end = 10, SliderDirection direction = SliderDirection.Horizontal, float pageSize = 0)
            : base(label, start, end, direction, pageSize)
        {
            AddToClassList("unity-slider-int");
        }

        internal override int Lerp(float t) => (int)Math.Round(lowValue + (highValue - lowValue) * t);
    }

    /// <summary>
    /// Only stores and clamps its two values here, and pointer events are not handled. Unity's
    /// MinMaxSlider lets the pointer drag either end or the whole range.
    /// </summary>
    public class MinMaxSlider : BaseField<Vector2>
    {
        private float _lowLimit;
        private float _highLimit;

        public MinMaxSlider() : this(null) { }
        public MinMaxSlider(float minValue, float maxValue, float minLimit, float maxLimit) : this(null, minValue, maxValue, minLimit, maxLimit) { }
        public MinMaxSlider(string label, float minValue = 0, float maxValue = 10, float minLimit = float.MinValue, float maxLimit = float.MaxValue)
            : base(label, new VisualElement { name = "unity-drag-container" })
        {
            AddToClassList("unity-min-max-slider");
            _lowLimit = minLimit;
            _highLimit = maxLimit;
            SetValueWithoutNotify(new Vector2(minValue, maxValue));
        }

        public float minValue { get => value.x; set => base.value = new Vector2(value, this.value.y); }
        public float maxValue { get => value.y; set => base.value = new Vector2(this.value.x, value); }
        public float range => Math.Abs(highLimit - lowLimit);
        public float lowLimit { get => _lowLimit; set { _lowLimit = value; SetValueWithoutNotify(this.value); } }
        public float highLimit { get => _highLimit; set { _highLimit = value; SetValueWithoutNotify(this.value); } }

        public override Vector2 value
        {
            get => base.value;
            set => base.value = Clamp(value);
        }

        public override void SetValueWithoutNotify(Vector2 newValue) => base.SetValueWithoutNotify(Clamp(newValue));

        private Vector2 Clamp(Vector2 v)
        {
            float lo = Math.Min(_lowLimit, _highLimit), hi = Math.Max(_lowLimit, _highLimit);
            float x = Math.Clamp(v.x, lo, hi), y = Math.Clamp(v.y, lo, hi);
            return new Vector2(Math.Min(x, y), Math.Max(x, y));
        }
    }

    public abstract class AbstractProgressBar : BindableElement, INotifyValueChanged<float>
    {
        private readonly Label _title = new Label { name = "unity-progress-bar__title" };
        private float _value;

        protected AbstractProgressBar()
        {
            AddToClassList("unity-progress-bar");
            var background = new VisualElement { name = "unity-progress-bar__background" };
            progress = new VisualElement { name = "unity-progress-bar__progress" };
            background.Add(progress);
            background.Add(_title);
            // As in Unity: container > background > progress.
            var container = new VisualElement { name = "unity-progress-bar__container" };
            container.Add(background);
            hierarchy.Add(container);
        }

        internal VisualElement progress { get; }
        /// <summary>
        /// Setting lowValue or highValue here does not redraw the bar; its width changes only at
        /// the next value set. Unity's setters redraw the progress at once.
        /// </summary>
        public float lowValue { get; set; }
        public float highValue { get; set; } = 100f;

        public string title
        {
            get => _title.text;
            set => _title.text = value;
        }

        public virtual float value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                var previous = _value;
                SetValueWithoutNotify(value);
                if (panel == null) return;
                using (var e = ChangeEvent<float>.GetPooled(previous, _value))
                {
                    e.target = this;
                    SendEvent(e);
                }
            }
        }

        public void SetValueWithoutNotify(float newValue)
        {
            _value = newValue;
            var span = highValue - lowValue;
            var t = span != 0 ? Mathf.Clamp01((newValue - lowValue) / span) : 0;
            progress.style.width = Length.Percent(t * 100f);
        }
    }

    public class ProgressBar : AbstractProgressBar
    {
    }
}
