namespace MelveNex.Core.Data
{
    /// <summary>
    /// Caching policy for loaded data.
    /// </summary>
    public enum CacheMode
    {
        AutoCache,
        AlwaysCache,
        NeverCache
    }
}
