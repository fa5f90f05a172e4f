/*
 * Static async entry points that run the integration test suites, either all of them or the demo
 * suite only.
 */
using System.Threading.Tasks;
using MelveNex.Testing.Tests.Integration.General;
using MelveNex.Testing.Tests.Integration.Settings;
using QFSW.QC;

namespace MelveNex.Testing
{
    public static class ConsoleCommands
    {
        public static async Task TestAll()
        {
            // The awaits run in sequence, so the demo tests start only after the settings tests
            // complete.
            await ScenerySettingsTests.TestAll();
            await JalnelioDemoTests.TestAll();
        }
        
        public static async Task TestJalnelioDemo()
        {
            await JalnelioDemoTests.TestAll();
        }
    }
}
