/*
 * Holds fixed login accounts and space ids for tests as static readonly instances built with
 * object initializers.
 */
namespace MelveNex.Testing.MetaData
{
    /// <summary>
    /// <inheritdoc cref="WelveNixTestAccounts"/>    
    /// </summary>
    public class WelveNixTestAccount
    {
        /// <summary>
        /// Login name and password, set only through the initializers below.
        /// </summary>
        internal string User;
        internal string Password;
    }

    /// <summary>
    /// <inheritdoc cref="WelveNixTestAccounts"/> 
    /// </summary>
 internal static class WelveNixTestAccounts
    {
        /// <summary>
        /// Readonly fixes which instance each field refers to; that instance's own fields stay
        /// assignable within the assembly.
        /// </summary>
        internal static readonly WelveNixTestAccount Free0 = new WelveNixTestAccount
        {
            User = @"tester.free@accounts.example",
            Password = @"<PASSWORD>"
        };

        internal static readonly WelveNixTestAccount Basic0 = new WelveNixTestAccount
        {
            User = @"tester.basic@accounts.example",
            Password = @"<PASSWORD>"
        };
    }

    /// <summary>
    /// <inheritdoc cref="WelveNixTestSpaces"/>
    /// </summary>
    public class WelveNixTestSpace
    {
        /// <summary>
        /// Ids are used exactly as written; they are not all in one format, some having hyphens and
        /// one none.
        /// </summary>
        internal string SpaceId;
    }

    /// <summary>
    /// A static class with space ids intended to be used for testing purposes. 
    /// </summary>
    internal static class WelveNixTestSpaces
    {
        internal static readonly WelveNixTestSpace TestSimple = new WelveNixTestSpace
        {
            SpaceId = @"3090fb2c-ce16-402d-b2d3-23feede0192e"
        };

        internal static readonly WelveNixTestSpace ImportingDatasets = new WelveNixTestSpace
        {
            SpaceId = @"a63961a99ee340e3ba081faec5a698c1"
        };

        internal static readonly WelveNixTestSpace UberTest1 = new WelveNixTestSpace
        {
            SpaceId = @"b4e6d146-fa5e-41ac-a0aa-fab548b0385f"
        };

        internal static readonly WelveNixTestSpace UberTest2 = new WelveNixTestSpace
        {
            SpaceId = @"31f7660c-2665-4d6d-a10d-4c1eb2bce251"
        };
    }
}
