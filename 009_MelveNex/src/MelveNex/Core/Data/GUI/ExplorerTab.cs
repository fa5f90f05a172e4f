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
        Local,
        Nothing,
        RecentWorlds,
        Space = Projects,
        Annotation = Annotations,
        Probe = Analysis
    }
}
