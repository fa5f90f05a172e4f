/*
 * Operating system names. Undefined is 0, the value of an unset field, and MacOs shares the value
 * 2 with macOS.
 */
namespace MelveNex.Core.Data
{
    public enum AppOperatingSystem
    {
        Undefined,
        Windows,
        macOS,
        iOS,
        Android,
        Linux,
        WebGL,
        MacOs = macOS,
    }
}
