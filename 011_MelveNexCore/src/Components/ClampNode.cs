/*
 * Enum with two values, picking either the top-left or bottom-left node.
 */
namespace MelveNex.Core.Components
{
    public enum ClampNode
    {
        TopLeft,
        BottomLeft
    }
}
