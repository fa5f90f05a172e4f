/*
 * Checks that a checkbox bound to a bool property writes clicks to the property and picks up
 * changes made to it.
 */
using UnityEngine.UIElements.StandIn;
using WelveNia.InputControls.SelectionToggles;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>Checkbox: its binding to a bool property, both ways.</summary>
    public class CheckboxTests
    {
        public CheckboxTests()
        {
            // Read for its getter's effect; the value is discarded.
            _ = TestData.Folder;
        }

        private class Options
        {
            public bool ShowBounds { get; set; }
        }

        [Fact]
        public void ABoundCheckboxWritesItsToggleAndPollsThePropertyBack()
        {
            var checkbox = Uxml.Build<Checkbox>("<WelveNia.InputControls.SelectionToggles.Checkbox Label=\"Bounds\" CheckboxDirection=\"Right\" />");
            var options = new Options();
            checkbox.BindToProperty(options, () => options.ShowBounds);

            // A click writes through to the property at once.
            UIInput.Click(checkbox.Toggle);
            Assert.True(options.ShowBounds);

            options.ShowBounds = false;
            // The property is read back by polling, so the toggle changes only after the UI loop
            // ticks.
            UIToolkitLoop.Tick(100);
            Assert.False(checkbox.Toggle.value);
        }
    }
}
