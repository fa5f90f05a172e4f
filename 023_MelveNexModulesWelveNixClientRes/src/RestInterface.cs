using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient.Rest.Requests;
using MelveNex.Modules.WelveNixClient.Rest.StaticData;

namespace MelveNex.Modules.WelveNixClient.Rest
{
    /// <summary>
    /// Entry point to the gateway requests for code outside the request classes.
    /// </summary>
    public static class RestInterface
    {
        /// <summary>
        /// Payloads at or above this size are not cached unless their cache mode is Permanet.
        /// Default 8 GB, replaced by the QuickLoadCache setting.
        /// </summary>
        public static ulong AutoCacheMaxSizeInBytes = 8UL * 1000000000UL;

        public static Task PostProjectMetaData(SpaceMetaData spaceMetaData)
        {
            return UserProjectRequests.PostProjectMeta(spaceMetaData);
        }

        public static Task PutStreamInBlob(Stream stream, string projectId, string pathToBlob)
        {
            return BlobRequests.PutBinaryInBlob(stream, projectId, pathToBlob);
        }

        public static Task PutJsonInBlob(string json, string projectId, string pathToBlob)
        {
            return BlobRequests.PutJsonInBlob(json, projectId, pathToBlob);
        }

        /// <summary>
        /// Sends local files to the gateway's "process_surface" route for the data item.
        /// </summary>
        public static Task PostRawDataForWelveNixMeshes(List<FileToUpload> filesToUpload, string projectId, string dataItem)
        {
            return RestStaticMeshes.PostRawDataForWelveNixMeshes(NetworkData.Client, filesToUpload, projectId, dataItem,
                EndPoints.DataFlow + "/");
        }
    }
}
