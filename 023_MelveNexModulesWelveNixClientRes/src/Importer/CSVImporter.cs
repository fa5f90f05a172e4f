/*
 * Passes the files to upload, the project's space id and the data id to
 * RestInterface.PostRawDataForWelveNixMeshes and returns that task unawaited, so the caller
 * chooses when to wait.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;

namespace MelveNex.Modules.WelveNixClient.Rest.Importer
{
    public static class CSVImporter
    {
        public static Task UploadRawFilesForStaticMesh(MelveNexSpace project, List<FileToUpload> filesToUpload,
            string dataId)
        {
            Task uploadingTask = RestInterface.PostRawDataForWelveNixMeshes(filesToUpload, project.MetaData.SpaceId,
                dataId);

            return uploadingTask;
        }
    }
}
