/*
 * Fetches well data for a project: borehole cylinders and collars are each read as a mesh from a
 * .json and .le blob pair under wells/cylinders or wells/collars, using the project's cache mode,
 * and then wrapped with the data id in their own type.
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
    static class RestWellsAsync
    {
        /// <summary>
        /// For example, dataId "w1" reads container/{projectId}/wells/cylinders/w1.json and w1.le.
        /// </summary>
        internal static async Task<WelveNixBoreholeCylinder> RequestWelveNixBoreholes(string projectId,
            string dataId)
        {
            return new WelveNixBoreholeCylinder(await CommonRequests.RequestWelveNixMesh(
                    $"container/{projectId}/wells/cylinders/{dataId}.json",
                    $"container/{projectId}/wells/cylinders/{dataId}.le",
                    DeviceData.GetProjectCacheControlMode(projectId)),
                dataId);
        }

        /// <summary>
        /// Collars follow the same pattern, but under wells/collars.
        /// </summary>
        internal static async Task<WelveNixBoreholeCollars> RequestWelveNixCollars(string projectId,
            string dataId)
        {
            return new WelveNixBoreholeCollars(await CommonRequests.RequestWelveNixMesh(
                    $"container/{projectId}/wells/collars/{dataId}.json",
                    $"container/{projectId}/wells/collars/{dataId}.le",
                    DeviceData.GetProjectCacheControlMode(projectId)),
                dataId);
        }
    }
}
