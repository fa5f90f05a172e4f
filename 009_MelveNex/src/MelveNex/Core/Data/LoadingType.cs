/*
 * Undefined is 0, so a field that is never set reads as Undefined.
 */
namespace MelveNex.Core.Data
{
    public enum LoadingType
    {
        Undefined,
        Defined
    }
}
