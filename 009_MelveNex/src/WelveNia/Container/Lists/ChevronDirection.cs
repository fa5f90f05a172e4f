/*
 * Four chevron directions; None comes first, so it is the default.
 */
namespace WelveNia.Container.Lists
{
    public enum ChevronDirection
    {
        None,
        Right,
        Down,
        Up
    }
}
