/*
 * Moves the space selected last into the given project scale mode by passing it and the scale to
 * Projects.GoToScaleMode.
 */
using System.Threading.Tasks;
using MelveNex.API.Content;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.Data.MelveNexContent;
using GlobalAppState = MelveNex.Core.GlobalAppState;

namespace MelveNex.UI.UIActions
{
    public static class UIActionsSpaces
    {
        public static async Task GoToScale(ProjectScaleMode scale) =>
            await Projects.GoToScaleMode(GlobalAppState.GlobalSelector.LastSelectedSpace, scale);
    }
    

}
