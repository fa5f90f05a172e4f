using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.State;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.SpacesHelper;
using UnityEngine;

namespace MelveNex.API.Content.Server
{
    public static class ServerActionsAPI
    {
        /// <summary>
        /// The space state is pushed only after the image upload finishes.
        /// </summary>
        public static async Task PushImageToServer(ImageType imageType, byte[] imageBytes, MelveNexSpace melveNexSpace)
        {
            await ServerActions.PushImageToServer(imageType, imageBytes, melveNexSpace);
            Server.State.PushStateAPI.PushStateToServerAndAllClients(melveNexSpace.SpaceState);
        }
        public static async Task PushSpaceThumbnailToServer(ImageType imageType, byte[] imageBytes, AvailableProjectItem availableProjectItem)
        {
            // This id is used as the blob file name and set on the item once the image is stored, right
            // before the whole available projects list is posted (a list sync ending during the upload
            // would otherwise put back the item's old id, and the list would be posted with it).
            var timeStamp = Core.PrimalRoutines.Random.SystemRandom.Next().ToString(); //random id to avoid cached blobs
            await ServerActions.PutImageInBlobTask(imageType, imageBytes, timeStamp, availableProjectItem.SpaceId);
            availableProjectItem.ThumbnailId = timeStamp;
            await WelveNixClientInterface.PostAvailableProjects(AvailableProjects.List);
        }

        public static async Task PutImageInBlobTask(ImageType imageType, byte[] imagePNG, string fileName, string projectId)
        {
            await ServerActions.PutImageInBlobTask(imageType, imagePNG, fileName, projectId);
        }

        public static async Task<Texture2D> DownLoadImageFromBlobIntoTexture(ImageType imageType, string fileName, string projectId)
        {
            return await ServerActions.DownLoadImageFromBlobIntoTexture(imageType, fileName, projectId);
        }
    }
}
