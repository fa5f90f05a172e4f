namespace MelveNex.Core.Data.GUI
{
    /// <summary>
    /// Tabs of the explorer.
    /// </summary>
    public enum ExplorerTab
    {
        Previous,
        Projects,
        LocalData,
        Annotations,
        Analysis,
        Nothing,
        /// <summary>
        /// The quick bar's local explorer button names the Local Data tab so.
        /// </summary>
        Local = LocalData,
        /// <summary>
        /// The tab the explorer starts on: the list of spaces.
        /// </summary>
        RecentWorlds = Projects,
        Space = Projects,
        Annotation = Annotations,
        Probe = Analysis
    }
}
