namespace MelveNex.Core.Data.Updates
{
    /// <summary>
    /// How an update's counter relates to the page it arrived in.
    /// </summary>
    public enum TypeOfUpdate
    {
        Normal = 0, // standard
        GlobalCounterLessThanPage = 1, // previous page or completely missing - fetch more pages and insert after page update
        GlobalCounterGreaterThanPage = 2, // future page - fetch previous pages 
        AddUpdate = 3,
        UndoUpdate = 4,
        TextUpdate = 5,
    }
}
