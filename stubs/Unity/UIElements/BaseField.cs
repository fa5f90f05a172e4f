// Stand-in for Unity's UnityEngine.UIElements.INotifyValueChanged<T>, BaseField<T> and the text fields
// (TextField, IntegerField, FloatField; UIElementsModule). Setting value on a field in a panel sends a
// ChangeEvent<T>; SetValueWithoutNotify sends none.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.UIElements
{
    public interface INotifyValueChanged<T>
    {
        T value { get; set; }
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler handler)
            {
                handler.RegisterCallback(callback);
                return true;
            }
            return false;
        }

        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler handler)
            {
                handler.UnregisterCallback(callback);
                return true;
            }
            return false;
        }
    }

    public abstract class BaseField<TValueType> : BindableElement, INotifyValueChanged<TValueType>
    {
        private TValueType m_Value;
        private string _label;

        protected BaseField(string label, VisualElement visualInput)
        {
            AddToClassList("unity-base-field");
            focusable = true;
            labelElement = new Label { name = "unity-label", pickingMode = PickingMode.Ignore };
            labelElement.AddToClassList("unity-base-field__label");
            hierarchy.Add(labelElement);
            if (visualInput != null)
            {
                visualInput.AddToClassList("unity-base-field__input");
                hierarchy.Add(visualInput);
            }
            this.visualInput = visualInput;
            this.label = label;
        }

        protected BaseField(string label) : this(label, null) { }

        internal VisualElement visualInput { get; }
        public Label labelElement { get; }
        /// <summary>
        /// Only stored here; in Unity, setting it to true also hides the value and shows the
        /// mixed-value indicator.
        /// </summary>
        public bool showMixedValue { get; set; }

        public string label
        {
            get => _label;
            set
            {
                _label = value;
                labelElement.text = value ?? string.Empty;
                labelElement.style.display = string.IsNullOrEmpty(value) ? DisplayStyle.None : DisplayStyle.Flex;
            }
        }

        protected TValueType rawValue { get => m_Value; set => m_Value = value; }

        public virtual TValueType value
        {
            get => m_Value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(m_Value, value)) return;
                if (panel != null)
                {
                    var previous = m_Value;
                    SetValueWithoutNotify(value);
                    using (var e = ChangeEvent<TValueType>.GetPooled(previous, m_Value))
                    {
                        e.target = this;
                        SendEvent(e);
                    }
                }
                else
                {
                    SetValueWithoutNotify(value);
                }
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue)
        {
            m_Value = newValue;
            UpdateDisplay();
        }

        /// <summary>Shows the value in the field's parts.</summary>
        internal virtual void UpdateDisplay() { }
    }

    /// <summary>A field whose value is edited as text.</summary>
    public abstract class TextInputBaseField<TValueType> : BaseField<TValueType>
    {
        protected TextInputBaseField(string label, int maxLength, char maskChar) : base(label, new VisualElement { name = "unity-text-input" })
        {
            this.maxLength = maxLength;
            this.maskChar = maskChar;
            AddToClassList("unity-base-text-field");
            visualInput.AddToClassList("unity-text-input");
            visualInput.AddToClassList("unity-base-text-field__input");
        }

        public int maxLength { get; set; }
        public bool isReadOnly { get; set; }
        public bool isPasswordField { get; set; }
        public char maskChar { get; set; }
        public bool isDelayed { get; set; }
        public bool selectAllOnFocus { get; set; } = true;
        public bool selectAllOnMouseUp { get; set; } = true;
        public int cursorIndex { get; set; }
        public int selectIndex { get; set; }
        public abstract string text { get; }

        public void SelectAll()
        {
            selectIndex = 0;
            cursorIndex = text?.Length ?? 0;
        }

        public void SelectNone() => selectIndex = cursorIndex;

        public void SelectRange(int cursorIndex, int selectionIndex)
        {
            this.cursorIndex = cursorIndex;
            selectIndex = selectionIndex;
        }
    }

    public class TextField : TextInputBaseField<string>
    {
        public TextField() : this(null) { }
        public TextField(string label) : this(label, -1, false, false, '*') { }
        public TextField(int maxLength, bool multiline, bool isPasswordField, char maskChar) : this(null, maxLength, multiline, isPasswordField, maskChar) { }

        public TextField(string label, int maxLength, bool multiline, bool isPasswordField, char maskChar) : base(label, maxLength, maskChar)
        {
            AddToClassList("unity-text-field");
            this.multiline = multiline;
            this.isPasswordField = isPasswordField;
            SetValueWithoutNotify(string.Empty);
        }

        public bool multiline { get; set; }
        public override string text => value;

        public override string value
        {
            get => base.value ?? string.Empty;
            set => base.value = Limit(value);
        }

        public override void SetValueWithoutNotify(string newValue) => base.SetValueWithoutNotify(Limit(newValue));

        private string Limit(string v)
        {
            v ??= string.Empty;
            return maxLength >= 0 && v.Length > maxLength ? v.Substring(0, maxLength) : v;
        }
    }

    public class IntegerField : TextInputBaseField<int>
    {
        public IntegerField() : this(null) { }
        public IntegerField(string label, int maxLength = 1000) : base(label, maxLength, '*') { }
        public override string text => value.ToString(CultureInfo.InvariantCulture);
    }

    public class FloatField : TextInputBaseField<float>
    {
        public FloatField() : this(null) { }
        public FloatField(string label, int maxLength = 1000) : base(label, maxLength, '*') { }
        public override string text => value.ToString(CultureInfo.InvariantCulture);
    }
}
