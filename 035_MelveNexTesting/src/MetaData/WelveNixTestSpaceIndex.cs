/*
 * Enumerates four test spaces, whose members take implicit values zero through three.
 */
namespace MelveNex.Testing.MetaData
{
    public enum WelveNixTestSpaceIndex
    {
        TestSimple,
        ImportingDatasets,
        UberTest1,
        UberTest2,
    }
}
