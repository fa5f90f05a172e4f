/*
 * Builds TextFieldSingleLine controls from UXML and checks two behaviours. A help state replaces
 * the previous state's class and text, and typing clears it. A trailing button flips password
 * masking on each click. Each test builds its own field after the constructor reads
 * TestData.Folder.
 */
using UnityEngine.UIElements;
using UnityEngine.UIElements.StandIn;
using WelveNia.InputControls.TextFields;
using Xunit;

namespace MelveNex.Tests.UI
{
    /// <summary>TextFieldSingleLine: its help state and its password toggle.</summary>
    public class TextFieldSingleLineTests
    {
        public TextFieldSingleLineTests()
        {
            _ = TestData.Folder;
        }

        private static TextFieldSingleLine FromUxml(string attributes) =>
            Uxml.Build<TextFieldSingleLine>("<WelveNia.InputControls.TextFields.TextFieldSingleLine " + attributes + " />");

        [Fact]
        public void AHelpStateKeepsOneStyleAndAnEditClearsIt()
        {
            var field = FromUxml("Label=\"E-mail\"");
            var help = field.Q<Label>("text-field-help-text");

            // Error then Success must leave only the accepted class, so each SetHelpState call
            // removes the previous state's style, not just adds its own.
            field.SetHelpState(HelpState.Error, "Unknown address");
            field.SetHelpState(HelpState.Success, "Found");
            Assert.False(field.TextFieldElement.ClassListContains("text-field-error"));
            Assert.True(field.TextFieldElement.ClassListContains("text-field-accepted"));
            Assert.Equal("Found", help.text);

            // Typing into the field drops the accepted class and empties the help label.
            UIInput.Type(field, "name@domain.com");

            Assert.False(field.TextFieldElement.ClassListContains("text-field-accepted"));
            Assert.Equal("", help.text);
        }

        [Fact]
        public void ThePasswordFieldsTrailingButtonShowsAndMasksTheText()
        {
            // is-password starts the field masked, and trailingIconAddress gives the trailing
            // button its icon.
            var field = FromUxml("is-password=\"true\" trailingIconAddress=\"Icons/custom-icons/eye-off.png\"");
            Assert.True(field.TextFieldElement.isPasswordField);

            // Each click toggles isPasswordField, so the second click brings the masking back.
            UIInput.Click(field.TrailingButton.Button);
            Assert.False(field.TextFieldElement.isPasswordField);

            UIInput.Click(field.TrailingButton.Button);
            Assert.True(field.TextFieldElement.isPasswordField);
        }
    }
}
