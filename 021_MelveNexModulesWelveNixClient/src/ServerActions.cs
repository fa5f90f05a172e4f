using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.AppMeta;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.Updates;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using static MelveNex.Core.PrimalRoutines.Random;
using MelveNex.Modules.WelveNixClient.ContentState;
using UnityEngine;

namespace MelveNex.Modules.WelveNixClient
{
    public static class ServerActions
    {
        /// <summary>
        /// Stores the PNG bytes under "&lt;imageType&gt;/&lt;fileName&gt;.png" in the blob area of
        /// the given project.
        /// </summary>
        public static async Task PutImageInBlobTask(ImageType imageType, byte[] imagePNG,
            string fileName, string projectId)
        {
            var blobName = $"{imageType}/{fileName}.png";

            await WelveNixClientInterface.PutStreamInBlob(new System.IO.MemoryStream(imagePNG),
                projectId,
                blobName);
        }

        /// <summary>
        /// Uploads under a fresh random name and only then records that name as the space
        /// thumbnail, so the address is never set for an upload that threw.
        /// </summary>
        public static async Task PushImageToServer(ImageType imageType, byte[] imageBytes, MelveNexSpace melveNexSpace)
        {
            //Name of the blob
            var imageId = SystemRandom.Next().ToString();

            await PutImageInBlobTask(imageType, imageBytes, imageId, melveNexSpace.SpaceId);
            melveNexSpace.SpaceState.ThumbnailAddress = imageId;
        }

        /// <summary>
        /// Reads "&lt;imageType&gt;/&lt;fileName&gt;.png" from the project blob area and decodes it
        /// into a texture.
        /// </summary>
        public static async Task<Texture2D> DownLoadImageFromBlobIntoTexture(ImageType imageType, string fileName, string projectId)
        {
            var blobName = $"{imageType}/{fileName}.png";

            var pngImageBytes = await WelveNixClientInterface.GetByteArrayFromBlob(projectId,
                blobName);

            // The 1x1 size is only a starting size; LoadImage resizes the texture to the decoded
            // PNG.
            var loadTexture = new Texture2D(1, 1);
            loadTexture.LoadImage(pngImageBytes);
            return loadTexture;
        }

        /// <summary>
        /// Pushes one dirty updates page: creates it on the server if it is not there yet, then
        /// patches each dirty update and adjusts the shared counter to match.
        /// </summary>
        public static async Task PatchUpdatesPage(UpdatesPage page, SpaceUpdatesManager spaceUpdatesManager)
        {
            // Cleared before any await so edits made while the push runs mark the page dirty again
            // and are not lost.
            page.PageIsDirty = false;
            
            
            // A page not yet on the server is created whole; an existing page is only reset when
            // the current page offset is 0, which appears to be the start of a fresh cycle through
            // it.
            if (!page.IsInServer)
            {
                await WelveNixClientInterface.CreateInContainerAsync(page);
            }
            else if (spaceUpdatesManager.CurrentPageOffset == 0)
            {
                await WelveNixClientInterface.PatchCleanUpdatesPage(page);
            }

            Debug.Log($"Pushing page: {page.PageNumber} updates for space: {page.UpdatesPageId}");

            //Only the last updates from the page
            foreach (var update in page.UpdatesList)
            {
                //If the update is null, then it is already synced
                if (update == null || !update.UpdateIsDirty) continue;
                // Cleared before the network call, so a failed patch is not retried by the next
                // push.
                update.UpdateIsDirty = false;
                
                Debug.Log(
                    $"Patching update {update.SubjectId} for page {page.PageNumber} in space {page.UpdatesPageId}");

                switch (update.TypeOfUpdate)
                {
                    case TypeOfUpdate.Normal: // a new update made here (UpdatesFactory) is added as one
                    case TypeOfUpdate.AddUpdate:

                        // Page patch and counter increment run concurrently; only an add grows the
                        // remote counter.
                        var patchUpdatesPageTask = WelveNixClientInterface.Patch(page, update);

                        //If it is a new one, it adds the counter
                        var patchUpdateCounterTask =
                            WelveNixClientInterface.Patch(spaceUpdatesManager, +1);

                        await Task.WhenAll(patchUpdatesPageTask, patchUpdateCounterTask);


                        break;


                    case TypeOfUpdate.UndoUpdate:

                        //finalCount undone udpates, 

                        var nUpdatesCountFinal = SpaceUpdatesManager.GetPageAndEntry(
                            spaceUpdatesManager.RemoteUpdatesCount).Item2;

                        // Entries per page are capped at 49 here, so e.g. a RemoteCounter of 120
                        // counts as 49; the difference from the entry index of the remote count
                        // gives how far to move the counter back.
                        var nUpdatesCountLocal = page.RemoteCounter > 49 ? 49 : page.RemoteCounter;

                        //Negative meaning 
                        var nUpdatesUndone = nUpdatesCountFinal - nUpdatesCountLocal;

                        await WelveNixClientInterface.Patch(spaceUpdatesManager, -nUpdatesUndone);

                        break;

                    case TypeOfUpdate.TextUpdate:

                        await WelveNixClientInterface.Patch(page, update);

                        break;

                    default:
                        // Any update type other than add, undo or text stops the push partway
                        // through the list.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Reads the space state only to make the call fail early when the server cannot be
        /// reached.
        /// </summary>
        public static async Task CheckForConnectionBeforeASpaceIsLoaded(MelveNexSpace melveNexSpace)
        {
            await WelveNixClientInterface.ReadContentState<MelveNex.Core.Data.State.SpaceState>(melveNexSpace.MelveNexContentId, melveNexSpace.SpaceId);
        }


        /// <summary>
        /// Compares the remote update counter with the last one seen and pulls the current page,
        /// plus the previous one when the new updates cannot all fit after the current page offset.
        /// </summary>
        public static async Task LookForUpdatesAndPull(SpaceUpdatesManager spaceUpdatesManager)
        {
            ////1.Query for the meta update registry

            //Number of remote updates
            var localRemoteCount = spaceUpdatesManager.RemoteUpdatesCount;

            //Updated counter of updates
            var fetchedRemoteCounter = await FetchedRemoteUpdatesCounter(spaceUpdatesManager);

            // A negative counter means nothing usable came back, so local state is left as it is.
            if (fetchedRemoteCounter < 0) return;

            //Set the remote updates counter
            spaceUpdatesManager.RemoteUpdatesCount = fetchedRemoteCounter;

            //Number of remote updates that have beenn no processed by this client
            var nUpdatesToPull = fetchedRemoteCounter - localRemoteCount;


            //2. Based on the # of updates not processed, and page offset,
            //  check if all pages should be updated

            //There are updates to pull
            if (nUpdatesToPull > 0)
            {
                //Update the remote QR for every one
                //Always pull the current Remote QR Order
                var nPagesToPull = 1;

                // Example: 8 new updates with a page offset of 5 means 3 of them are on the
                // previous page, so two pages are pulled.
                if (nUpdatesToPull > spaceUpdatesManager.CurrentPageOffset)
                {
                    nPagesToPull++;
                    Debug.Log(
                        $"{nUpdatesToPull} updates to pull, need to pull previous page. Current page offset: {spaceUpdatesManager.CurrentPageOffset}");
                }

                await DownloadChangedPages(spaceUpdatesManager, nPagesToPull);
            }
        }

        /// <summary>
        /// Returns the server-side update counter, creating the meta record first if the server has
        /// none for this space and owner.
        /// </summary>
        public static async Task<int> FetchedRemoteUpdatesCounter(SpaceUpdatesManager spaceUpdatesManager)
        {
            var projectId = spaceUpdatesManager.SpaceId;
            var ownerId = spaceUpdatesManager.OwnerId;
            var remoteUpdatesMeta = await WelveNixClientInterface.ReadSpaceUpdatesMeta(projectId, ownerId);

            //Fix for preview.
            if (remoteUpdatesMeta == null)
            {
                //Update the server location
                await WelveNixClientInterface.CreateInContainerAsync(spaceUpdatesManager);

                //Give two seconds to the new record to settle down
                await Task.Delay(2000);

                //reload
                remoteUpdatesMeta = await WelveNixClientInterface.ReadSpaceUpdatesMeta(projectId, ownerId);
            }

            // Throws if the record is still missing after the create-and-reread.
            return remoteUpdatesMeta.RemoteUpdatesCount;
        }

        /// <summary>
        /// Pulls pages from oldest to newest so updates are applied in the order they were made,
        /// then refreshes the user log once.
        /// </summary>
        private static async Task DownloadChangedPages(SpaceUpdatesManager spaceUpdatesManager, int nPagesToPull)
        {
            //This Task is for requesting updated information from WelveNix Server
            for (var pageOffset = nPagesToPull - 1; pageOffset >= 0; pageOffset--)
            {
                await UpdateTask(spaceUpdatesManager, pageOffset);
            }

            UserLog.RefreshUserLog();
        }

        /// <summary>
        /// Loads every server page of the space into the local page array, keeping one page per
        /// page number and marking its updates as already processed so they are not replayed.
        /// </summary>
        public static async Task QueryAllUpdatesFromSpace(SpaceUpdatesManager spaceUpdatesManager)
        {
            var spaceUpdatesPage = await WelveNixClientInterface.QueryAllUpdatesPages(spaceUpdatesManager.SpaceId);

            //Clean all with wrong id
            spaceUpdatesPage.RemoveAll(
                (page) => (page.PageNumber < 0 || page.PageNumber >= SpaceUpdatesManager.NPages) ||
                                (page.UpdatesPageId != page.PageNumber.ToString() && page.UpdatesPageId != $"{page.SpaceId}--{page.PageNumber}")
                );


            //Clean all old pages with the new ids
            var oldPages = spaceUpdatesPage.Where(page => page.UpdatesPageId.Contains("--")).ToList();


            // When a page number has both id forms, the plain numeric id is kept and the
            // "spaceId--n" one is dropped.
            var newPages = spaceUpdatesPage.Where(page => !page.UpdatesPageId.Contains("--")).ToList();

            foreach (var oldIdPage in oldPages)
            {
                var newCounter = newPages.FirstOrDefault(page => page.PageNumber == oldIdPage.PageNumber);
                if (newCounter != null) spaceUpdatesPage.Remove(oldIdPage);
            }

            //If there are more than the number of allowed pages log an error
            if (spaceUpdatesPage.Count > SpaceUpdatesManager.NPages)
            {
                Debug.LogError(
                    $"There are more than {SpaceUpdatesManager.NPages} pages in the server. This is weird.");
            }

            //Order the page by creation order
            spaceUpdatesPage.Sort();

            var localUpdatesPages = spaceUpdatesManager.UpdatesPagesArray;

            var serverPagesThatCanBePulled = new List<UpdatesPage>();

            //Select only the pages that need to be updated
            for (var i = 0; i < 10; i++)
            {
                //If i > than remote server pages that can be pulled, break
                if (i >= spaceUpdatesPage.Count) break;
                // Takes pages from the end of the sorted list, newest first, up to 10.
                var serverPage = spaceUpdatesPage[spaceUpdatesPage.Count - 1 - i];
                serverPagesThatCanBePulled.Add(serverPage);
            }


            for (var j = 0; j < localUpdatesPages.Length; j++)
            {
                if (j >= serverPagesThatCanBePulled.Count) break;

                var serverUpdatesPage = serverPagesThatCanBePulled[j];

                var correspondingPageNumber = serverUpdatesPage.PageNumber;

                // Pages are placed by their own PageNumber, which the filter above kept inside
                // 0..NPages-1.
                var localUpdatesPage = localUpdatesPages[correspondingPageNumber];

                //First the Id name
                localUpdatesPage.UpdatesPageId = serverUpdatesPage.UpdatesPageId;

                UpdateUpdatesInPage(localUpdatesPage, serverUpdatesPage, true);
            }
        }


        /// <summary>
        /// Copies into the local page each server update whose timestamp differs from the local
        /// one, at most 50 entries; null server entries leave the local slot untouched.
        /// </summary>
        private static void UpdateUpdatesInPage(UpdatesPage localPage, UpdatesPage serverPage,
            bool flagUpdateAsProcessed)
        {
            //Page is in server
            localPage.RemoteCounter = serverPage.RemoteCounter;
            // Marked as on the server so a later push patches it instead of creating it again.
            localPage.IsInServer = true;


            //Otherwise take the new ones
            //Check the length
            var maxUpdates = serverPage.UpdatesList.Length < 50
                ? serverPage.UpdatesList.Length
                : 50;

            for (var i = 0; i < maxUpdates; i++)
            {
                var serverUpdate = serverPage.UpdatesList[i];
                var localUpdate = localPage.UpdatesList[i];

                if (serverUpdate == null || (localUpdate != null && serverUpdate.TimeStamp == localUpdate.TimeStamp)) continue;
                serverUpdate.updateIsProcessed = flagUpdateAsProcessed;
                localPage.UpdatesList[i] = serverUpdate;
            }
        }

        /// <summary>
        /// Reads the page that lies nPagesTOUpdate pages before the current one, wrapping around
        /// the ring of NPages, merges it and, when syncing is on, applies its new updates.
        /// </summary>
        internal static async Task UpdateTask(SpaceUpdatesManager localUpdatesMeta, int nPagesTOUpdate)
        {
            //Calculate which pages
            var pageToUpdate = localUpdatesMeta.CurrentPageIdx - nPagesTOUpdate;

            //C# modulo of a negative FromNumber is negative...
            if (pageToUpdate < 0) pageToUpdate +=
                SpaceUpdatesManager.NPages;


            UpdatesPage remoteUpdatesPage, localUpdatesPage;

            var spaceId = localUpdatesMeta.SpaceId;

            //The remote updates page
            remoteUpdatesPage = await WelveNixClientInterface.ReadUpdatesPage(
                localUpdatesMeta.UpdatesPagesArray[pageToUpdate].UpdatesPageId, spaceId);

            //Deal with the corner case when there are no updates (i.e. the page is null)
            if (remoteUpdatesPage == null)
            {
                //Another own corner case, when in offline mode. 
                if (PrimalOfflineModeState.Enabled)
                {
                    Debug.LogWarning(
                        "Encountered weird corner case with updates in offline mode. Returning before null reference exception.");
                    // Offline there is no server to create the page on, so the pull stops here.
                    return;
                }

                //Also weird corner case with preview under large number of updates. 
                if (pageToUpdate < SpaceUpdatesManager.NPages && pageToUpdate >= 0)
                {
                    //Create a new page and push into the server
                    await WelveNixClientInterface.CreateInContainerAsync(
                        new UpdatesPage(localUpdatesMeta.SpaceId, pageToUpdate));


                    // Reads again after creating the page so the merge below uses what the server
                    // now stores.
                    remoteUpdatesPage = await WelveNixClientInterface.ReadUpdatesPage(
                        localUpdatesMeta.UpdatesPagesArray[pageToUpdate].UpdatesPageId, spaceId);

                    Debug.LogWarning($"Updates page {pageToUpdate} did not exist on the server. " +
                                     $"This may be due to backwars compatibility. Creating new page.");
                }
                else
                {
                    Debug.LogError($"Updates page {pageToUpdate} is null");
                    return;
                }
            }

            //The local updates page
            localUpdatesPage = localUpdatesMeta.UpdatesPagesArray[pageToUpdate];


            //Update the updates in the page
            UpdateUpdatesInPage(localUpdatesPage, remoteUpdatesPage, false);


            //Keep sync with the server
            if (AppConfig.KeepSyncWithServer)
            {
                //The updates to process
                var updatesToProcess = new List<Update>();

                //Only, accepts updates subjects that have not already been processed
                foreach (var update in localUpdatesPage.UpdatesList)
                {
                    //Only acceppts
                    if (update == null || update.updateIsProcessed ||
                        updatesToProcess.Any(
                            u => u.SubjectWelveNixResourceId == update.SubjectWelveNixResourceId)) continue;
                    // Only the first unprocessed update per resource in page order is applied;
                    // later ones for the same resource are skipped because each pull reads the
                    // whole current state.
                    updatesToProcess.Add(update);
                }

                //Process all undone
                foreach (var update in updatesToProcess)
                {
                    // Applied one at a time in page order, since each may read and replace shared
                    // state.
                    await UpdatesProcessor.ProcessUpdate(localUpdatesMeta.Space, update);
                }
            }
        }
    }
}
