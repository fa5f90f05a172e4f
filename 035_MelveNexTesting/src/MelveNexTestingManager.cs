/*
 * Subscribes, once on Start, the settings screen's run-all-uber-tests button to the console test
 * command, so a click runs every uber test behind the same super-access check.
 */
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine;

namespace MelveNex.Testing
{
    public class MelveNexTestingManager : MonoBehaviour
    {
        private void Start()
        {
            // Run all uber tests from the settings button
            UIToolkitElements.SettingsRunAllUberTestsButton.Button.clicked += () =>
            {
                TestingConsoleCommands.RunTest(Tests.MelveNexTestRunner.AllUberTestsName);
            };
        }
    }
}
