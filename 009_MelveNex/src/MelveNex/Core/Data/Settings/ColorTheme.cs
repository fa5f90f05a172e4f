/*
 * Dark is 0 and Default names it, so an unset theme is dark.
 */
namespace MelveNex.Core.Data.Settings
{
    public enum ColorTheme
    {
        Dark,
        Light,
        Default = Dark,
    }
}
