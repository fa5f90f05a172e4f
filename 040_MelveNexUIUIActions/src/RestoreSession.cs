using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core.Data.State;

namespace MelveNex.UI.UIActions
{
    static class RestoreSession
    {
        public static async Task RestoreLastSessionProjects(IEnumerable<SpaceTransform> openedProjectsInLastSession)
        {
            // Copies the sequence first so it is enumerated once, before any awaits.
            var projectsList = new List<SpaceTransform>(openedProjectsInLastSession);
            foreach (var project in projectsList)
            {
                var id = project.ProjectId;
                var projectMeta = AvailableProjects.FirstWithIdOrNull(id);
                // A project no longer listed in AvailableProjects ends the whole restore, so later
                // projects in the list are not loaded.
                if (projectMeta == null)
                    return;

                // Projects load one after another in list order, each awaited before the next.
                await UIActionsInterface.LoadSpace(await UserAPI.GETProjectMetaData(projectMeta, false));
            }
        }
    }
}
