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
        Memory,
        DirtyIfStaleOrMissing,
    }
}
