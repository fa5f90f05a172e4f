/*
 * Sandbox setup entry point; it runs the hyperlink handler's setup.
 */
namespace MelveNex.UI.Callbacks.Screen.Static.Sandbox
{
    internal static class SandboxSetup
    {
        internal static void Setup()
        {
            SandboxHyperlinksHandler.Setup();
        }
    }
}
