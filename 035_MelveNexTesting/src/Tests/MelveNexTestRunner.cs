/*
 * Maps a test name to the matching uber test's Run, plus a combined name that runs all four in
 * sequence.
 */
using System.Threading.Tasks;
using MelveNex.Testing.Tests.UberTests;

namespace MelveNex.Testing.Tests
{
    internal static class MelveNexTestRunner
    {
        internal const string AllUberTestsName = "AllUberTests";
        
        internal static async Task RunTest(string name)
        {
            // A name that matches no case falls through, and the returned task completes without
            // running anything. For AllUberTestsName each test is awaited before the next starts,
            // and because every uber test's Run catches and logs its own exceptions, one failing
            // test does not stop the rest.
            switch (name)
            {
                case nameof(UberTest0):
                    await UberTest0.Run();
                    break;
                case nameof(UberTest1):
                    await UberTest1.Run();
                    break;
                case nameof(UberTest2):
                    await UberTest2.Run();
                    break;
                case nameof(UberTest3):
                    await UberTest3.Run();
                    break;
                case AllUberTestsName:
                    await UberTest0.Run();
                    await UberTest1.Run();
                    await UberTest2.Run();
                    await UberTest3.Run();
                    break;
            }
        }
    }
}
