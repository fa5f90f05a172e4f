/*
 * Holds a shared list of available project items and looks them up by space id. Lookups scan the
 * list and return the first match, so for a duplicated id the earliest entry wins.
 */
using System.Collections.Generic;
using System.Linq;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;

namespace MelveNex.AppState
{
    public static class AvailableProjects
    {
        public static readonly List<AvailableProjectItem> List = new List<AvailableProjectItem>();

        public static bool SpaceIsAvailable(string spaceId)
        {
            return FirstWithIdOrNull(spaceId) != null;
        }

        public static AvailableProjectItem FirstWithIdOrNull(string spaceId)
        {
            return List.FirstOrDefault(item => item.SpaceId == spaceId);
        }

        /// <summary>
        /// Null when no space metadata is selected or when its id has no entry in the list.
        /// </summary>
        public static AvailableProjectItem Selected => GlobalSelector.SelectedSpaceMeta == null ? null : FirstWithIdOrNull(GlobalSelector.SelectedSpaceMeta.SpaceId);
    }
}
