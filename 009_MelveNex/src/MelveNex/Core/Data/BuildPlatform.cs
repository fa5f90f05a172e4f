/*
 * Build targets numbered 0 to 7 in order, with aliases that reuse those values. Editor follows
 * Html (WebGL, 7) and so gets 8.
 */
namespace MelveNex.Core.Data
{
    public enum BuildPlatform
    {
        WindowsStandalone,
        MacStandalone,
        iOS,
        AndroidMobile,
        Quest,
        LinuxServer,
        Unsupported,
        WebGL,
        Windows = WindowsStandalone,
        MacOs = MacStandalone,
        iOs = iOS,
        Android = AndroidMobile,
        Html = WebGL,
        Editor,
    }
}
