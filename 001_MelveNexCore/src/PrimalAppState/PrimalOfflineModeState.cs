namespace MelveNex.Core.PrimalAppState
{
    /// <summary>
    /// Whether the app runs in offline mode, where requests are answered only from the cache and
    /// login and collaboration are blocked. OfflineModeAPI keeps it in step with the HTTP cache
    /// policy.
    /// </summary>
    public static class PrimalOfflineModeState
    {
        public static bool Enabled { get; set; }
    }
}
