namespace MelveNex.Core.PrimalAppState
{
    /// <summary>
    /// Whether a tutorial is running. Raised while a tutorial runs and lowered when it ends; the
    /// mods and the space-loading warnings read it.
    /// </summary>
    public static class PrimalGuidesState
    {
        public static bool TutorialIsActive { get; set; }
    }
}
