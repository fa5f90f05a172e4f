/*
 * Draws one colour channel as a UI Toolkit slider whose track background is a 255×1 texture
 * showing how the colour changes along that channel. Each instance keeps its own copy of R, G and
 * B on a 0–255 scale, plus alpha. Its own channel is updated from the slider, and the other
 * channels are written in from outside before UpdateGradientSliderTexture is called. The channel a
 * bar controls comes from the color-range UXML attribute, which UxmlTraits.Init applies before
 * running PostInit again.
 */
using System;
using MelveNex.Core.PrimalRoutines;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UIElements;

namespace WelveNia
{
    public class ColorSlider : MelveNex.Core.GUI.WelveNia.WelveNixVisualElementInput
    {
        readonly Texture2D _colorSliderTexture;
        internal readonly Slider slider;
        readonly VisualElement _bar;
        BarRange _barRange;
        string _labelText;
        readonly Label _label;
        /// <summary>
        /// Channel values on a 0–255 scale, except on a Hue bar, where ChangeValueAndUpdateGradient
        /// stores the HSVToRGB components in their 0–1 form.
        /// </summary>
        internal float R, G, B;
        float A = 1;

        public ColorSlider()
        {
            var sliderAsset = MelveNexLoader.Addressable<VisualTreeAsset>("UXML_Templates/InputControls/color-slider.uxml")
                .Instantiate();

            //Query panel elements
            slider = sliderAsset.Q<Slider>();
            // The slider's built-in drag container receives the gradient texture as its
            // background.
            _bar = slider.Q<VisualElement>("unity-drag-container");
            _label = slider.Q<Label>();

            //Add Slider
            hierarchy.Add(sliderAsset);

            //Create Gradient Slider Texture
            _colorSliderTexture = new Texture2D(255, 1, TextureFormat.RGB24, false) { filterMode = FilterMode.Point };
            _colorSliderTexture.hideFlags = HideFlags.HideAndDontSave;

            //Assign Texture to Slider element
            _bar.style.backgroundImage = _colorSliderTexture;

            //Register value changed callback to change slider texture dynamically
            slider.RegisterValueChangedCallback(evt =>
            {
                var newValue = evt.newValue;
                ChangeValueAndUpdateGradient(newValue);
            });

            // In an instance built from code, _barRange still has its default value Red and the
            // label text is null at this point. UXML instances run PostInit again once the
            // attributes are set.
            PostInit();
        }

        /// <summary>
        /// Sets the slider and then updates this bar's channel and texture directly, without
        /// relying on a change event to do it.
        /// </summary>
        public void SetValueTo(float newValue)
        {
            // ReSharper disable once PossibleNullReferenceException
            slider.value = newValue;
            ChangeValueAndUpdateGradient(newValue);
        }

        private void ChangeValueAndUpdateGradient(float value)
        {
            // Stores the value in the field for this bar's channel. For Hue, the value is used as
            // the hue, and all three components are replaced by the fully saturated,
            // full-brightness colour for that hue.
            switch (_barRange)
            {
                case BarRange.Red:
                    R = value;
                    break;
                case BarRange.Green:
                    G = value;
                    break;
                case BarRange.Blue:
                    B = value;
                    break;
                case BarRange.Alpha:
                    A = value;
                    break;
                case BarRange.Hue:
                    var newColor = Color.HSVToRGB(value, 1, 1);
                    (R, G, B) = (newColor.r, newColor.g, newColor.b);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            UpdateGradientSliderTexture();
        }

        void PostInit()
        {
            //Populate Label
            _label.text = _labelText;

            //Update Initial GradientTexture
            switch (_barRange)
            {
                case BarRange.Red:
                    R = slider.value;
                    break;

                case BarRange.Green:
                    G = slider.value;
                    break;

                case BarRange.Blue:
                    B = slider.value;
                    break;

                case BarRange.Alpha:
                    A = slider.value;
                    break;

                case BarRange.Hue:
                    return;
                // Ignore. Hue updates slider values not the other way around
                // ReSharper disable once HollowTypeName
                default:
                    throw new ArgumentOutOfRangeException();
            }

            UpdateGradientSliderTexture();
        }

        internal void UpdateGradientSliderTexture()
        {
            if (_colorSliderTexture == null)
            {
                return;
            }

            // Column i maps to i/(width-1), so column 0 is 0 and column 254 is exactly 1. On a Red
            // bar with G=100 and B=150, column 127 is (0.5, 0.39, 0.59).
            for (var i = 0; i < _colorSliderTexture.width; ++i)
            {
                var colorRGB = _barRange switch
                {
                    BarRange.Red => new Color(
                        i / (float)(_colorSliderTexture.width - 1),
                        G / 255,
                        B / 255
                    ),
                    BarRange.Green => new Color(
                        R / 255,
                        i / (float)(_colorSliderTexture.width - 1),
                        B / 255
                    ),
                    BarRange.Blue => new Color(
                        R / 255,
                        G / 255,
                        i / (float)(_colorSliderTexture.width - 1)
                    ),
                    BarRange.Alpha => new Color(
                        R / 255,
                        G / 255,
                        B / 255,
                        i / (float)(_colorSliderTexture.width - 1)
                    ),
                    BarRange.Hue => Color.HSVToRGB(i / (float)(_colorSliderTexture.width - 1), 1, 1),
                    // ReSharper disable once HollowTypeName
                    _ => throw new ArgumentOutOfRangeException(),
                };

                _colorSliderTexture.SetPixel(i, 0, colorRGB);
            }

            // Apply uploads the new pixels, and MarkDirtyRepaint makes the track redraw with them.
            _colorSliderTexture.Apply();
            _bar.MarkDirtyRepaint();
        }

        [Preserve]
        public new class UxmlFactory : UxmlFactory<ColorSlider, UxmlTraits>
        {
        }

        [Preserve]
        // ReSharper disable once HollowTypeName
        public new class UxmlTraits : MelveNex.Core.GUI.WelveNia.WelveNixUxmlTraits
        {
            readonly UxmlStringAttributeDescription labelText = new() { name = "label", defaultValue = "" };
            /// <summary>
            /// A bar without the color-range attribute defaults to Hue.
            /// </summary>
            readonly UxmlEnumAttributeDescription<BarRange> _barRange = new() { name = "color-range", defaultValue = BarRange.Hue };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                ((ColorSlider)ve)._barRange = _barRange.GetValueFromBag(bag, cc);
                ((ColorSlider)ve)._labelText = labelText.GetValueFromBag(bag, cc);
                ((ColorSlider)ve).PostInit();
            }
        }


        /// <summary>
        /// Selects which channel the slider edits and which gradient it paints.
        /// </summary>
        private enum BarRange
        {
            Red,
            Green,
            Blue,
            Alpha,
            Hue
        }
    }
}
