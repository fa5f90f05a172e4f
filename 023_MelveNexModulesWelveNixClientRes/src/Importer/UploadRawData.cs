/*
 * Records and uploads scan meshes for a project. One method adds a "scan_mesh/{name}" address to
 * the space metadata and posts the metadata only when the address is new. The other writes a
 * serialized static mesh's body, optional texture and header JSON to three blob paths under
 * scan_mesh that share the resource id.
 */
using MelveNex.Modules.WelveNixClient.Rest.Gate;

namespace MelveNex.Modules.WelveNixClient.Rest.Importer
{
    using System.Threading.Tasks;
    using MelveNex.Core.Data.MelveNexContent.GeologicalData;
    using MelveNex.Core.Data.RemoteContent;
    using UnityEngine;

    public static class UploadRawData
    {
        public static async Task AddScanMeshToProjectMeta(SpaceMetaData spaceMetaData,
            string itemName)
        {
            // The contains check keeps the address list free of duplicates and skips the metadata
            // post when nothing changed.
            if (!spaceMetaData.Addresses.DataAddresses.Contains("scan_mesh/" + itemName))
            {
                spaceMetaData.Addresses.DataAddresses.Add("scan_mesh/" + itemName);
                await  RestInterface.PostProjectMetaData(spaceMetaData);
            }
        }

        public static async Task PushStaticMeshFilesToBlob(SerializedMelveNexStaticMeshData serializedMesh,
            string projectId)
        {
            //Unique structure identifier, this has to be the same as meta name
            var structureId = serializedMesh.ResourceId;

            var bodyStream = serializedMesh.WelveNixBody;

            var textStream = serializedMesh.WelveNixTexture;

            var headerJson = serializedMesh.WelveNixHeaderJson;
            
            //scan_mesh blob path 
            string blobPath = $"scan_mesh/{structureId}.le";
            string blobPath2 = $"scan_mesh/{structureId}.png";
            string blobPath3 = $"scan_mesh/{structureId}.json";

            await RestInterface.PutStreamInBlob(bodyStream, projectId, blobPath);

            
            // The texture is optional; without one, only the .le body and the .json header are
            // written, in that order.
            if (textStream != null)
            {
                await RestInterface.PutStreamInBlob(textStream, projectId, blobPath2);
            }

            await RestInterface.PutJsonInBlob(headerJson, projectId, blobPath3);
        }
    }
}
