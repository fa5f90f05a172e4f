/*
 * Enumerates the test accounts by index: Free0 is zero and Super0 is one.
 */
namespace MelveNex.Testing.MetaData
{
    public enum WelveNixTestAccountIndex
    {
        Free0,
        Super0,
    }
}
