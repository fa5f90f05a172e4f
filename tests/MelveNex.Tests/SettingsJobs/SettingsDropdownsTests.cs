using System.Linq;
using Xunit;
using static MelveNex.Tests.UIJobs.TypedInput;

namespace MelveNex.Tests.SettingsJobs
{
    /// <summary>Job I.49: the settings' enum dropdowns, opened as the user clicks them, typed at the running program.</summary>
    public class SettingsDropdownsTests
    {
        [Fact]
        public void ADropdownListsEachValueOnceUnderItsName()
        {
            // Floor's enum carries an alias (NoFloor) beside None.
            string dropdown = "settings-floor-dropdown";
            string[] names = { "None", "GridCheckers", "GridLines", "GridLinesTransparent" };
            SignInAlice();
            Lines("click settings-button", "click Settings", "click " + dropdown);
            string[] choices = Show("unity-base-dropdown").Split('\n').Select(l => l.Trim())
                .Where(l => l.StartsWith("Label: ")).Select(l => l.Substring("Label: ".Length)).ToArray();
            Lines("click unity-base-dropdown"); // pressed beside the choices: closed with none picked
            Assert.Equal(names, choices);
        }
    }
}
