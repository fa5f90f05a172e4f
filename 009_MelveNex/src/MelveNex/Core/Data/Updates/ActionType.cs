/*
 * Add, Delete and Modify are 0 to 2. Load follows Update (Modify, 2) and so gets 3.
 */
namespace MelveNex.Core.Data.Updates
{
    public enum ActionType
    {
        Add,
        Delete,
        Modify,
        Create = Add,
        Remove = Delete,
        Change = Modify,
        Modification = Modify,
        Update = Modify,
        Load,
    }
}
