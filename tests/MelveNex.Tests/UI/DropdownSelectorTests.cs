/*
 * Builds DropdownSelectorControl from UXML and checks its items, label and picked item, how
 * value-change callbacks are kept, and its binding to settings. Items come either from a semicolon
 * list in UXML or from a bound setting. A control already filled from UXML refuses a later
 * binding.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.Settings;
using UnityEngine;
using UnityEngine.UIElements;
using WelveNia.InputControls;
using WelveNia.InputControls.SelectionToggles;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>DropdownSelectorControl: its items from UXML, the item picked, and its bindings.</summary>
    public class DropdownSelectorTests
    {
        public DropdownSelectorTests()
        {
            _ = TestData.Folder;
        }

        /// <summary>
        /// Wraps the given attributes in a dropdown element; with no attributes, the control has no
        /// UXML items.
        /// </summary>
        private static DropdownSelectorControl FromUxml(string attributes = "") =>
            Uxml.Build<DropdownSelectorControl>("<WelveNia.InputControls.DropdownSelectorControl " + attributes + " />");

        [Fact]
        public void UxmlItemsAreSplitOnSemicolonsAndTheUxmlIndexIsPicked()
        {
            // Low;Mid;High splits into three items, and index 2 picks High.
            var dropdown = FromUxml("dropdown-items=\"Low;Mid;High\" dropdown-index=\"2\" dropdown-label=\"Quality\"");

            Assert.Equal(new List<string> { "Low", "Mid", "High" }, dropdown._dropdownField.choices);
            Assert.Equal("High", dropdown.StringValue);
            Assert.Equal("Quality", dropdown._dropdownField.label);
        }

        [Fact]
        public void OnlyTheLastRegisteredCallbackIsToldTheItemPicked()
        {
            var dropdown = FromUxml("dropdown-items=\"Low;Mid;High\"");
            var first = new List<string>();
            var second = new List<string>();
            dropdown.RegisterValueChangedCallback(evt => first.Add(evt.newValue));
            // Registering again replaces the earlier callback, so only this one hears the change.
            dropdown.RegisterValueChangedCallback(evt => second.Add(evt.newValue));

            // Setting the inner field's index fires the callback with that item's text, here Mid.
            dropdown._dropdownField.index = 1;

            Assert.Empty(first);
            Assert.Equal(new[] { "Mid" }, second);
        }

        [Fact]
        public void ABoundEnumSettingListsTheEnumNamesAndTakesTheItemPicked()
        {
            var dropdown = FromUxml();
            var setting = new EnumSetting<CheckboxDirection> { Value = CheckboxDirection.Left };
            // Binding fills the items from the enum's names.
            dropdown.Bind(setting);

            // Picking by text writes through to the setting and to EnumValue.
            dropdown._dropdownField.value = "Right";

            Assert.Equal(new List<string> { "Left", "Right" }, dropdown._dropdownField.choices);
            Assert.Equal(CheckboxDirection.Right, setting.Value);
            Assert.Equal(CheckboxDirection.Right, dropdown.EnumValue);
        }

        [Fact]
        public void ADropdownFilledFromUxmlRefusesABinding()
        {
            var dropdown = FromUxml("dropdown-items=\"Low;Mid;High\"");
            var setting = new ListRestrictedSetting<string>(new List<string> { "Low", "Mid", "High" }) { Value = "Low" };
            var errors = new List<string>();
            // Collects only the error logs raised while Bind runs.
            void Collect(LogType type, string text)
            {
                if (type == LogType.Error) errors.Add(text);
            }

            Debug.LogWritten += Collect;
            try
            {
                dropdown.Bind(setting);
            }
            finally
            {
                // Unsubscribing in finally keeps the handler off the static event even if Bind
                // throws.
                Debug.LogWritten -= Collect;
            }

            // Picking High afterwards leaves the setting at Low, which shows no binding was made.
            dropdown._dropdownField.index = 2;
            Assert.Contains("Cannot bind dropdown that has already been set up.", errors);
            Assert.Equal("Low", setting.Value);
        }
    }
}
