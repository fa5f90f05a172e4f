/*
 * Keys for the app-state conditions a guide can register predicates for.
 */
namespace MelveNex.Modules.Guides
{
    public enum GuideAppStateCheck
    {
        SpaceLoaded,
        SpaceAtTopOfList
    }
}
