/*
 * Owns one user space created in the static constructor, which runs before any member of the class
 * is first used. AnySpaceIsLoaded and LocalSpace search that space's down-tree spaces, while
 * SpaceIsLoaded instead asks LoadedSpaces by id.
 */
using System.Linq;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Components;
using MelveNex.Core.GlobalAppState;

namespace MelveNex.AppState
{
    public static class MelveNexHierarchy
    {
        public static readonly MelveNexSpace UserSpace;

        public static bool AnySpaceIsLoaded => UserSpace.DownTreeSpaces.Any();

        public static bool SpaceIsLoaded(string spaceId) => LoadedSpaces.IsLoaded(spaceId);

        public static MelveNexSpace LocalSpace(string spaceId)
        {
            return UserSpace.DownTreeSpaces.FirstOrDefault(space => space.SpaceId == spaceId);
        }

        static MelveNexHierarchy()
        {
            UserSpace = new MelveNexSpace(new SpaceMetaData(AvailableProjectItem.AvailableProjectItemForUserSpace()), true);
            // Disables the world-interactable component on the root user space as soon as the
            // space is built.
            UserSpace.GameObject.GetComponent<MelveNexWorldInteractable>().enabled = false;
        }
    }
}
