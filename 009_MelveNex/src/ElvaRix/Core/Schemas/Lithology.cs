/*
 * Names five rock types, numbered from zero in declared order.
 */
namespace ElvaRix.Core.Schemas
{
    public enum Lithology
    {
        Sandstone,
        Shale,
        Limestone,
        Granite,
        Basalt
    }
}
