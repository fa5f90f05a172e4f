namespace MelveNex.Core.Data.Updates
{
    /// <summary>
    /// Kind of change recorded in an update.
    /// </summary>
    public enum ActionType
    {
        Add,
        Delete,
        Modify
    }
}
