/*
 * Leading or trailing icon position, visible only inside its own assembly.
 */
namespace WelveNia.InputControls.TextFields
{
    internal enum IconPosition
    {
        Leading,
        Trailing
    }
}
