/*
 * Clean is 0, so an item whose field is never set counts as clean.
 */
namespace MelveNex.Core.Data.RemoteContent
{
    public enum UserProjectItemDirtinessEnum
    {
        Clean,
        DirtyNeedToPull,
        DirtyNeedToPush,
    }
}
