// Stand-in for Unity's UnityEngine.UIElements.BaseBoolField, Toggle, RadioButton, RadioButtonGroup and
// Foldout (UIElementsModule): a click flips a toggle (sending ChangeEvent<bool>); a foldout shows its
// content while open.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public abstract class BaseBoolField : BaseField<bool>
    {
        private readonly Label _text = new Label { name = "unity-text", pickingMode = PickingMode.Ignore };

        protected BaseBoolField(string label) : base(label, new VisualElement { name = "unity-checkmark", pickingMode = PickingMode.Ignore })
        {
            _text.style.display = DisplayStyle.None;
            hierarchy.Add(_text);
            this.AddManipulator(new Clickable(OnClick));
        }

        public string text
        {
            get => _text.text;
            set
            {
                _text.text = value;
                _text.style.display = string.IsNullOrEmpty(value) ? DisplayStyle.None : DisplayStyle.Flex;
            }
        }

        /// <summary>
        /// Only stored: a click anywhere on the field flips it here, whereas Unity leaves the value
        /// alone on a label click when this is false.
        /// </summary>
        public bool toggleOnLabelClick { get; set; } = true;

        protected virtual void ToggleValue() => value = !value;

        private void OnClick() => ToggleValue();

        internal override void UpdateDisplay() => EnableInClassList("unity-toggle--checked", value);
    }

    public class Toggle : BaseBoolField
    {
        public Toggle() : this(null) { }

        public Toggle(string label) : base(label)
        {
            AddToClassList("unity-toggle");
        }
    }

    public class RadioButton : BaseBoolField
    {
        public RadioButton() : this(null) { }

        public RadioButton(string label) : base(label)
        {
            AddToClassList("unity-radio-button");
        }

        /// <summary>A radio button turns on when clicked and off only when another of its group turns on.</summary>
        protected override void ToggleValue()
        {
            if (value) return;
            value = true;
            GetFirstAncestorOfType<RadioButtonGroup>()?.Select(this);
        }
    }

    public class RadioButtonGroup : BaseField<int>
    {
        private readonly VisualElement _container = new VisualElement { name = "unity-radio-button-group__container" };
        private List<string> _choices = new List<string>();

        public RadioButtonGroup() : this(null) { }

        public RadioButtonGroup(string label, List<string> radioButtonChoices = null) : base(label, null)
        {
            AddToClassList("unity-radio-button-group");
            hierarchy.Add(_container);
            SetValueWithoutNotify(-1);
            choices = radioButtonChoices;
        }

        public override VisualElement contentContainer => _container;

        public IEnumerable<string> choices
        {
            get => _choices;
            set
            {
                _choices = value?.ToList() ?? new List<string>();
                _container.Clear();
                foreach (var c in _choices) _container.Add(new RadioButton(c));
                UpdateDisplay();
            }
        }

        internal void Select(RadioButton button) => value = this.Query<RadioButton>().ToList().IndexOf(button);

        internal override void UpdateDisplay()
        {
            if (_container == null) return;
            var buttons = this.Query<RadioButton>().ToList();
            for (int i = 0; i < buttons.Count; i++) buttons[i].SetValueWithoutNotify(i == value);
        }
    }

    public class Foldout : BindableElement, INotifyValueChanged<bool>
    {
        private readonly Toggle _toggle = new Toggle { name = "unity-foldout-toggle" };
        private readonly VisualElement _container = new VisualElement { name = "unity-content" };
        private bool _value = true;

        public Foldout()
        {
            AddToClassList("unity-foldout");
            hierarchy.Add(_toggle);
            hierarchy.Add(_container);
            _toggle.SetValueWithoutNotify(true);
            _toggle.RegisterValueChangedCallback(e =>
            {
                value = e.newValue;
                e.StopPropagation();
            });
        }

        public override VisualElement contentContainer => _container;
        public Toggle toggle => _toggle;

        public string text
        {
            get => _toggle.text;
            set => _toggle.text = value;
        }

        public bool value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                var previous = _value;
                SetValueWithoutNotify(value);
                if (panel == null) return;
                using (var e = ChangeEvent<bool>.GetPooled(previous, value))
                {
                    e.target = this;
                    SendEvent(e);
                }
            }
        }

        public void SetValueWithoutNotify(bool newValue)
        {
            _value = newValue;
            _toggle.SetValueWithoutNotify(newValue);
            _container.style.display = newValue ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }
}
