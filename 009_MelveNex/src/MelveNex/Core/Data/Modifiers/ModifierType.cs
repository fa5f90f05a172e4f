/*
 * Local is 3, not None + 1, which would repeat GameObject's 1; the members after it follow as 4 to
 * 8.
 */
namespace MelveNex.Core.Data.Modifiers
{
    public enum ModifierType
    {
        NotSet,
        GameObject,
        WelveNix,
        None = NotSet,
        Local = 3,
        Global,
        GeoLocated,
        Height,
        Metadata,
        FixAnchorClosest,
    }
}
