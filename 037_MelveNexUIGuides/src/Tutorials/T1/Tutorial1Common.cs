using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.Guides;

namespace MelveNex.UI.Guides.Tutorials.T1
{
    /// <summary>
    /// State shared by the sections of the second tutorial: the space the user creates in its
    /// first section, and the checks that keep it loaded and at the top of the spaces list.
    /// </summary>
    public static class Tutorial1Common
    {
        /// <summary>
        /// Set when the user creates the tutorial's space.
        /// </summary>
        internal static string SpaceId;

        internal static MelveNexSpace Space => MelveNexHierarchy.LocalSpace(SpaceId);
        internal static AvailableProjectItem AvailableSpace => AvailableProjects.FirstWithIdOrNull(SpaceId);
        internal static bool OnlySpaceMetaIsSelected => GlobalSelector.OnlySpaceMetaIsSelected(SpaceId);

        internal static async Task ReloadSpace(bool forceReloadData)
        {
            await UIGuidesCommon.ReloadSpace(SpaceId, forceReloadData);
        }

        internal static void SetAvailableSpacesListOrderStateCheck()
        {
            GuidesInterface.SetStateCheck(GuideAppStateCheck.SpaceAtTopOfList,
                () => AvailableProjects.List.FirstOrDefault()?.SpaceId == SpaceId);
        }

        /// <summary>
        /// The sections after the first need the space loaded and first in the list.
        /// </summary>
        internal static void SetCommonStateChecksForSectionsAfterFirst()
        {
            GuidesInterface.SetStateCheck(GuideAppStateCheck.SpaceLoaded, () => UIGuidesCommon.SpaceIsLoaded(SpaceId));
            SetAvailableSpacesListOrderStateCheck();
        }
    }
}
