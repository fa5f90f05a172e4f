/*
 * Console command that runs a named test, but only after checking that the applied mods include
 * the Super flag; otherwise it throws before the runner is reached.
 */
using MelveNex.Core.Data;
using MelveNex.Testing.Tests;
using JetBrains.Annotations;
using QFSW.QC;

namespace MelveNex.Testing
{
    public static class TestingConsoleCommands
    {
        private static void VerifyAccess()
        {
            // HasFlag tests only the Super bit, so the check passes even when other mod flags are
            // set too.
            if (!((WelveNixMods)AppConfig.AppliedMods).HasFlag(WelveNixMods.Super))
                throw new MelveNexException("Running tests from console requires super access.");
        }
        
        [UsedImplicitly]
        public static void RunTest(string name)
        {
            VerifyAccess();
            MelveNexTestRunner.RunTest(name);
        }
    }
}
