/*
 * Disabled is 0, so occlusion is off until a mode is set; the aliases reuse 0 to 2.
 */
namespace MelveNex.Core.Data.Settings
{
    public enum OcclusionMode
    {
        Disabled,
        WithHologram,
        WithoutHologram,
        Off = Disabled,
        OccludeWithHolograms = WithHologram,
        OccludeWithoutHolograms = WithoutHologram,
    }
}
