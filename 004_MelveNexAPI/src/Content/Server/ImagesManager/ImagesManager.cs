/*
 * Gets user and space thumbnails through one cache in GlobalAppState.SpaceThumbnails, keyed by ID.
 * A user's image address is read from the user's own SpaceState. A user with no address gets the
 * default image; one whose file is missing gets null.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.State;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.UIToolkitMelveNex;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace MelveNex.API.Content.Server.ImagesManager
{
    public static class ImagesManager
    {
        /// <summary>
        /// Gets the user image from id
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static async Task<Texture2D?> GetUserImageFromId([CanBeNull] string userId)
        {
            // A null ID returns null, not the default image.
            if (userId is null)
            {
                return null;
            }
            Texture2D thumbnail = Core.GlobalAppState.SpaceThumbnails.GetThumbnail(userId);
            if (thumbnail != null)
            { 
                return thumbnail;
            }
            // A user's thumbnail address comes from the ThumbnailAddress of the SpaceState stored
            // under the user's ID.
            string thumbnailAddress = await GetImageAddressFromUserId(userId);
            if (thumbnailAddress == null)
            {
                // return cached default user image
                return MelveNexLoader.DefaultUserImage;
            } 
            try
            {
                // fetch from server if exists
                return await GetSpaceThumbnail(thumbnailAddress, userId, ImageType.User);
            }
            catch (ResourceNotFoundException e)
            {
                Debug.LogWarning($"Somehow in the User State Space ({userId}, thumbnailAddress {thumbnailAddress})" +
                                 $" there was a pointer to the thumbnail, but the thumbnail was not found. This " +
                                 $"should not happen. The thumbnail will be removed from the user state space. Message: " + e.Message);
                // A missing file gives null here, while a missing address gives the default image.
                return null;
            }
        }

        public static async Task<Texture2D?> GetSpaceThumbnail(string fileName, string spaceId, ImageType imageType)
        {
            // The cache key is only the ID, so a cached image is returned whatever fileName is
            // asked for.
            Texture2D thumbnail = Core.GlobalAppState.SpaceThumbnails.GetThumbnail(spaceId);
            if (thumbnail != null)
            { 
                return thumbnail;
            }
            try
            {
                thumbnail = await ServerActionsAPI.DownLoadImageFromBlobIntoTexture(
                    imageType, fileName, spaceId);
                Core.GlobalAppState.SpaceThumbnails.SetThumbnail(spaceId, thumbnail);
                return thumbnail;
            }
            catch (ResourceNotFoundException)
            {   
                // A missing resource is rethrown so GetUserImageFromId can handle it. Other errors
                // are logged and return null without caching, so a later call tries the download
                // again.
                throw;
            }
            catch (Exception e)
            {   
                Debug.LogException(e);
                return null;
            }
        }

        public static void ApplyThumbnail(VisualElement visualElement, Texture2D thumbnail, bool crop = false)
        {
            UIToolkitHelper.ApplyThumbnail(visualElement, thumbnail, crop);
        }

        private static async Task<string?> GetImageAddressFromUserId(string userId)
        {
            var spaceState = 
                await WelveNixClientInterface.ReadContentState<SpaceState>(userId, userId);
            // A null state gives a null address, which leads to the default image.
            return spaceState?.ThumbnailAddress;
        }
    }
}
