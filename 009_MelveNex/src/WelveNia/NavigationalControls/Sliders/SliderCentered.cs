/*
 * Builds a centered slider control from a UXML template fetched through
 * MelveNexLoader.Addressable, with an optional numeric text field, icon and title label. When the
 * element comes from UXML, the factory runs the constructor first, so the template and its named
 * parts exist before UxmlTraits.Init copies the attributes into the private fields. Init then
 * calls PostInit, which pushes those fields onto the inner Slider and shows or hides the extra
 * parts. After that, a value-changed callback keeps the text field showing the slider's current
 * value.
 */
using MelveNex.Core.GUI.WelveNia;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia.NavigationalControls.Sliders
{
    public class SliderCentered : WelveNixVisualElementInput
    {
        /// <summary>
        /// Range, page size, direction and inversion are only staged here; none of them reach the
        /// inner Slider until PostInit runs.
        /// </summary>
        internal float _highValue;
        internal float _lowValue;
        internal float _pageSize;
        private string _iconAddress = "";
        private string _label = "";
        

        private SliderDirection _direction;
        private bool _inverted;
        internal float _value;
        /// <summary>
        /// Controls whether the numeric text field is shown; the UXML attribute defaults this to
        /// true.
        /// </summary>
        internal bool _isNumField;
        private Slider _slider;
        private TextField _numTextField;
        private readonly VisualElement _icon;

        [Preserve]
        public new class UxmlFactory : UxmlFactory<SliderCentered, UxmlTraits> { }

        [Preserve]
        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            private readonly UxmlStringAttributeDescription iconAddress = new UxmlStringAttributeDescription() { name = "IconAddress", defaultValue = "" };
            private readonly UxmlStringAttributeDescription labelText = new UxmlStringAttributeDescription() { name = "Label", defaultValue = "" };
            private readonly UxmlBoolAttributeDescription numField = new UxmlBoolAttributeDescription { name = "NumericField", defaultValue = true };
            private readonly UxmlFloatAttributeDescription Value = new UxmlFloatAttributeDescription { name = "value"};
            private readonly UxmlFloatAttributeDescription m_LowValue = new UxmlFloatAttributeDescription { name = "low-value"};
            private readonly UxmlFloatAttributeDescription m_HighValue = new UxmlFloatAttributeDescription { name = "high-value", defaultValue = 10f };
            private readonly UxmlFloatAttributeDescription m_PageSize = new UxmlFloatAttributeDescription { name = "page-size", defaultValue = 1f };
            private readonly UxmlEnumAttributeDescription<SliderDirection> m_Direction = new UxmlEnumAttributeDescription<SliderDirection> { name = "direction", defaultValue = SliderDirection.Horizontal };
            private readonly UxmlBoolAttributeDescription m_Inverted = new UxmlBoolAttributeDescription { name = "inverted", defaultValue = false };

            /// <summary>
            /// Every attribute is read before PostInit runs, so PostInit sees the complete set of
            /// values. Omitted attributes fall back to their defaults, for example low 0, high 10
            /// and page size 1.
            /// </summary>
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                var element = ve as SliderCentered;
                base.Init(ve, bag, cc);

                element._iconAddress = iconAddress.GetValueFromBag(bag, cc);
                element._label = labelText.GetValueFromBag(bag, cc);

                element._lowValue = m_LowValue.GetValueFromBag(bag, cc);
                element._highValue = m_HighValue.GetValueFromBag(bag, cc);
                element._pageSize = m_PageSize.GetValueFromBag(bag, cc);
                element._direction = m_Direction.GetValueFromBag(bag, cc);
                element._inverted = m_Inverted.GetValueFromBag(bag, cc);

                element._isNumField = numField.GetValueFromBag(bag, cc);
                element._value = Value.GetValueFromBag(bag, cc);

                element.PostInit();
            }
        }

        public SliderCentered()
        {
            // The template must contain elements named "slider", "slider-value-field" and
            // "slider-title-icon"; otherwise the queries below return null and later member access
            // fails.
            var template = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/NavigationalControls/Sliders/slider-bb-center-h.uxml").Instantiate();

            _slider = template.Q<Slider>("slider");
            _numTextField = template.Q<TextField>("slider-value-field");
            _icon = template.Q<VisualElement>("slider-title-icon");

            _numTextField.value = _slider.value.ToString();

            Add(template);

            style.width = 375f;

            // Each slider change rewrites the text field, for example 3.5 becomes "3.5".
            _slider.RegisterValueChangedCallback((evt) =>
            {
                _numTextField.value = evt.newValue.ToString();
            });
        }

        void PostInit()
        {
            // The range is set before the value so that the value is clamped against the final
            // bounds: with high-value 10 and value 15, the slider holds 10.
            _slider.highValue = _highValue;
            _slider.lowValue = _lowValue;
            _slider.pageSize = _pageSize;
            _slider.direction = _direction;
            _slider.inverted = _inverted;
            _slider.value = _value;
            // The field is refreshed from the slider rather than from _value, so it shows the
            // clamped number.
            _numTextField.value = _slider.value.ToString();

            // Visibility is set here, and the display style at the end also removes the field from
            // layout when it is turned off.
            _numTextField.visible = _isNumField;

            if (!string.IsNullOrEmpty(_iconAddress))
            {
                SetImage(_iconAddress);
            }
            else
            {
                // With no icon address, the icon is taken out of layout instead of being left as
                // an empty box.
                _icon.style.display = DisplayStyle.None;
            }

            SetLabel(_label);

            _numTextField.style.display = _isNumField ? DisplayStyle.Flex : DisplayStyle.None;
        }

        void SetImage(string address)
        {
            Texture2D tex = MelveNexLoader.Addressable<Texture2D>(address);

            _icon.style.backgroundImage = tex;
        }

        public void SetLabel(string text)
        {
            // The label is looked up by name on every call, so SetLabel only works once the
            // template has been added to this element.
            this.Q<Label>("slider-title-label").text = text;
        }
    }
}
