namespace MelveNex.Core.Data
{
    /// <summary>
    /// Caching policy for loaded data.
    /// </summary>
    public enum CacheMode
    {
        AutoCache,
        AlwaysCache,
        NeverCache,
        Default = AutoCache,
        Permanet = AlwaysCache,
        NoCache = NeverCache,
        Always = AlwaysCache,
        Smart = AutoCache,
        // Own values: an implicit value would follow Smart (0) and alias AlwaysCache and NeverCache.
        Memory = 3,
        DirtyIfStaleOrMissing = 4,
    }
}
