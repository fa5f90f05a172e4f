/*
 * Loads a project's volume by fetching its .json and .le grid blobs under
 * container/{projectId}/volumes with the project's cache mode, then wraps the grid with the data
 * item name in a WelveNixVolume.
 */
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient.Rest.Requests;

namespace MelveNex.Modules.WelveNixClient.Rest.StaticData
{
    /// <summary>
    /// Responsible for querying the server RESTful API (V2) with requests from type:
    /// </summary>
    static class RestStaticVolume
    {
        internal static async Task<WelveNixVolume> RequestWelveNixVolume(string projectId, string dataItem)
        {
            return new WelveNixVolume(await CommonRequests.RequestWelveNixGrid(
                    $"container/{projectId}/volumes/{dataItem}.json", $"container/{projectId}/volumes/{dataItem}.le",
                    DeviceData.GetProjectCacheControlMode(projectId)),
                dataItem);
        }
    }
}
