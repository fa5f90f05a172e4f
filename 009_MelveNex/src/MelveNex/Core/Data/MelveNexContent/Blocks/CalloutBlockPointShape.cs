/*
 * Sphere is 0, the unset value. Square and Arrow reuse Cube's 1 and Pyramid's 2.
 */
namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    public enum CalloutBlockPointShape
    {
        Sphere,
        Cube,
        Pyramid,
        Square = Cube,
        Arrow = Pyramid
    }
}
