// Stand-in for JimmysUnityUtilities (bundled with LogicUI): the program names the namespace in a
// using but calls none of its types.
namespace JimmysUnityUtilities
{
    internal static class JimmysUnityUtilitiesNamespace
    {
    }
}
