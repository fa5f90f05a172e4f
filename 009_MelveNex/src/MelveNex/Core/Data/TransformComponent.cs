/*
 * Position is 0, Rotation is 1 and Scale is 2, with no aliases.
 */
namespace MelveNex.Core.Data
{
    public enum TransformComponent
    {
        Position,
        Rotation,
        Scale
    }
}
