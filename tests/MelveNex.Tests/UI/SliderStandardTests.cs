/*
 * Builds SliderStandard controls from one-line UXML strings and checks its three types: what each
 * shows in its value field, which child sliders it exposes, what the reset button restores, and
 * when a bound setting gets written. Every test creates its own control through FromUxml, so no
 * control state passes between tests. The constructor reads TestData.Folder before each test, so
 * that access always happens ahead of any UXML build.
 */
using System;
using MelveNex.Core.Data.Settings;
using UnityEngine.UIElements;
using UnityEngine.UIElements.StandIn;
using WelveNia.NavigationalControls.Sliders;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>SliderStandard: the value it shows and reports for its three types, its reset button and its binding.</summary>
    public class SliderStandardTests
    {
        public SliderStandardTests()
        {
            // The discard keeps only the getter's side effect. The returned value is not used.
            _ = TestData.Folder;
        }

        /// <summary>
        /// Wraps the attribute text in one self-closing SliderStandard tag, so attributes must
        /// already be quoted UXML, such as value="2.5".
        /// </summary>
        private static SliderStandard FromUxml(string attributes) =>
            Uxml.Build<SliderStandard>("<WelveNia.NavigationalControls.Sliders.SliderStandard " + attributes + " />");

        /// <summary>
        /// Every test reads the formatted value from the text field named slider-value-field.
        /// </summary>
        private static string Shown(SliderStandard slider) => slider.Q<TextField>("slider-value-field").value;

        [Fact]
        public void ANormalSliderShowsItsValueWithThreeDecimals()
        {
            var slider = FromUxml("value=\"2.5\"");
            Assert.Equal("2.500", Shown(slider));

            // Moving the child slider updates the shown text, so 7.25 appears as 7.250 with three
            // decimals.
            slider.BasicSlider.value = 7.25f;

            Assert.Equal("7.250", Shown(slider));
        }

        [Fact]
        public void AnIntegerSliderTruncatesItsUxmlValuesAndShowsMovesWithGroupSeparators()
        {
            var slider = FromUxml("type=\"Integer\" value=\"3.7\" high-value=\"2000.9\"");
            Assert.Equal(3, slider.INTSlider.value);
            Assert.Equal(2000, slider.INTSlider.highValue);
            // The field still shows the UXML value 3.7 with three decimals, even though the
            // integer slider holds 3. The text only changes once the slider moves.
            Assert.Equal("3.700", Shown(slider));

            slider.INTSlider.value = 1500;

            // After a move, the integer value is shown with a group separator and two decimals:
            // 1500 becomes 1,500.00.
            Assert.Equal("1,500.00", Shown(slider));
            // An Integer slider has no BasicSlider, and asking for one throws rather than
            // returning null.
            Assert.Throws<InvalidOperationException>(() => slider.BasicSlider);
        }

        [Fact]
        public void ARangeSliderTakesTheUxmlLimitsAndSelectionAndIsTheOnlySliderShown()
        {
            var slider = FromUxml("type=\"Range\" low-value=\"0\" high-value=\"10\" value=\"2\" max-value=\"6\"");

            Assert.Equal(0f, slider.RangeSlider.lowLimit);
            Assert.Equal(10f, slider.RangeSlider.highLimit);
            Assert.Equal(2f, slider.RangeSlider.minValue);
            Assert.Equal(6f, slider.RangeSlider.maxValue);
            // The label joins the low and high limits with " - ", so limits 0 and 10 read "0 -
            // 10".
            Assert.Equal("0 - 10", slider.Q<Label>("slider-range-label").text);
            Assert.Equal(DisplayStyle.Flex, slider.RangeSlider.resolvedStyle.display);
            // The normal and integer child sliders stay in the tree but are hidden with
            // DisplayStyle.None.
            Assert.Equal(DisplayStyle.None, slider.Q<Slider>("slider").resolvedStyle.display);
            Assert.Equal(DisplayStyle.None, slider.Q<SliderInt>().resolvedStyle.display);
        }

        [Fact]
        public void TheResetButtonRestoresTheUxmlValue()
        {
            var slider = FromUxml("value=\"2.5\"");
            slider.BasicSlider.value = 8f;

            // The reset button is reached through Rollback.Button and clicked the way user input
            // would click it.
            UIInput.Click(slider.Rollback.Button);

            Assert.Equal(2.5f, slider.BasicSlider.value);
            Assert.Equal("2.500", Shown(slider));
        }

        [Fact]
        public void ADeferredBindingWritesTheSettingOnlyWhenThePointerIsReleased()
        {
            var slider = FromUxml("value=\"2.5\"");
            var setting = new FloatSetting { Min = 0, Max = 10, Value = 2.5f };
            // Passing true makes the binding deferred, so moving the slider alone leaves the
            // setting at 2.5.
            slider.Bind(setting, true);

            slider.BasicSlider.value = 7f;
            Assert.Equal(2.5f, setting.Value);

            // A pooled PointerCaptureOutEvent acts as the pointer release. The using block hands
            // it back to the pool after dispatch.
            using (var released = PointerCaptureOutEvent.GetPooled(slider.BasicSlider, null, 0))
            {
                slider.BasicSlider.SendEvent(released);
            }

            Assert.Equal(7f, setting.Value);
        }
    }
}
