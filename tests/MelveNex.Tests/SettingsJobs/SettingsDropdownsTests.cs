using System.Linq;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SettingsJobs
{
    /// <summary>Job I.49: the settings' enum dropdowns, opened as the user clicks them, typed at the running program.</summary>
    public class SettingsDropdownsTests
    {
        [Theory]
        [InlineData("settings-ar-occlusion-mode-dropdown", "Disabled", "WithHologram", "WithoutHologram")]
        [InlineData("settings-color-theme-dropdown", "Dark", "Light")]
        [InlineData("settings-floor-dropdown", "None", "GridCheckers", "GridLines", "GridLinesTransparent")]
        public void ADropdownListsEachValueOnceUnderItsName(string dropdown, params string[] names)
        {
            SignInAlice();
            Lines("click settings-button", "click Settings", "click " + dropdown);
            string[] choices = Show("unity-base-dropdown").Split('\n').Select(l => l.Trim())
                .Where(l => l.StartsWith("Label: ")).Select(l => l.Substring("Label: ".Length)).ToArray();
            Lines("click unity-base-dropdown"); // pressed beside the choices: closed with none picked
            Assert.Equal(names, choices);
        }
    }
}
