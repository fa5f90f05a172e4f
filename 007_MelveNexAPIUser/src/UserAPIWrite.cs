/*
 * Writes the signed-in user's space data back to the server through WelveNixClientInterface: the
 * available-projects list, per-space metadata and the per-user space entries that sharing depends
 * on. Deleting, sharing, requesting access and permission processing all change the shared
 * AvailableProjects.List or a space's AvailableProjectItem locally first and then post it. All
 * list posts go through PostAvailableProjects, which uses SyncingState flags to refuse overlapping
 * posts and posting during a sync. Several entry points also clear UserAPI.TempNewSpaceMetaData
 * once the new space data has been handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using WelveNia.Container.Advanced;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MelveNex.API.User {
    internal static class UserAPIWrite
    {

        /// <summary>
        /// Write-only alias, so this class can clear the pending new-space metadata held by UserAPI
        /// but never read it.
        /// </summary>
        private static SpaceMetaData TempNewSpaceMetaData {
            set => UserAPI.TempNewSpaceMetaData = value;
        }

        public static async Task PushAvailableSpacesListAndSpaceMetaToServer(SpaceMetaData spaceMetaData) {
            if (Debug.isDebugBuild) {
                Debug.Log(JsonConvert.SerializeObject(spaceMetaData));
            }
            await WelveNixClientInterface.PostAvailableProjectAndSpaceMeta(AvailableProjects.List, spaceMetaData);
            // Cleared only after the post completes; if the post throws, the pending metadata
            // stays set.
            TempNewSpaceMetaData = null;
        }

        public static Task DeleteProjectOnServer(SpaceMetaData spaceMetaData) {
            AvailableProjectItem availableProjectItemToDelete = spaceMetaData.AvailableProjectItem;

            TempNewSpaceMetaData = null;
            
            List<Task> tasks = new List<Task>();
            int previousCount = AvailableProjects.List.Count;
            AvailableProjects.List.Remove(availableProjectItemToDelete);
            int newCount = AvailableProjects.List.Count;
            // A missing item only logs an error; the list is still posted and the server calls
            // below still run.
            if (previousCount == newCount) {
                Debug.LogError("Failed to remove project from list.");
            }
            tasks.Add(PostAvailableProjects(AvailableProjects.List));
            // An owner deletes the space for everyone: IsDeleted is set before each shared user is
            // patched, so every copy carries the deleted flag. A non-owner only removes their own
            // permission.
            if (UserState.AvailableProjectItemIsOwnedByUser(availableProjectItemToDelete)) {
                availableProjectItemToDelete.IsDeleted = true;
			
                IEnumerable<Task> updateSharedUsersTasks = availableProjectItemToDelete.SharedWith.Select(sharedUserEmail => WelveNixClientInterface.PatchUserWithSpace(sharedUserEmail, availableProjectItemToDelete));
                tasks.AddRange(updateSharedUsersTasks);

                tasks.Add(WelveNixClientInterface.PostProjectMetaData(spaceMetaData, WelveNixMods.Activated | WelveNixMods.AccessOtherUserData));
            } else {
                spaceMetaData.AvailableProjectItem.RemovePermission(SignedUserData.Email);
                tasks.Add(WelveNixClientInterface.PostProjectMetaData(spaceMetaData, WelveNixMods.Activated | WelveNixMods.WriteUserData));
            }

            // All server calls run concurrently, and the returned task faults if any of them
            // fails, including a rejected list post while another post or sync is running.
            return Task.WhenAll(tasks);
        }

        public static Task ShareSelectedSpaceWithUser(string email) {
            return ShareSpaceWithUser(email, GlobalSelector.SelectedSpaceMeta, true, WelveNixMods.Preview);
        }

        private static async Task ShareSpaceWithUser(string email, SpaceMetaData spaceMetaData, bool updateCurrentUser, WelveNixMods requiredMods) {

            AvailableProjectItem availableProjectItem = spaceMetaData.AvailableProjectItem;
            
            // Emails are lowercased so the duplicate check below matches regardless of case;
            // sharing with an existing user adds no second permission.
            email = email.ToLower();     
            
            if (!availableProjectItem.SharedWith.Any((x => x == email))) {
                availableProjectItem.AddPermission(new SpacePermissionsClass(email, SpacePermissionsClass.PermissionsEnum.User));
                UserAPIRead.UpdateUsersWithAccessList(spaceMetaData);
            }
            
            // Cleared before patching so a space that was deleted or revoked for this user shows
            // up for them again.
            availableProjectItem.IsDeleted = false;
			
            await WelveNixClientInterface.PatchUserWithSpace(email, availableProjectItem);
            
            // Update the current user's available projects with the new project.
            if (updateCurrentUser) {
                await PostAvailableProjects(AvailableProjects.List);
            }
            await WelveNixClientInterface.PostProjectMetaData(spaceMetaData, requiredMods);

			
            // Yields once before refreshing the access list a second time, after the server calls
            // have finished.
            await Task.Yield();
            UserAPIRead.UpdateUsersWithAccessList(spaceMetaData);
        }

        
        
        /// <summary>
        /// Async void, so callers cannot await it, and the exceptions below do not reach the
        /// caller. Nothing happens if the space is already in the user's list.
        /// </summary>
        public static async void RequestAccessToSpaceIfNotAvailable(SpaceMetaData spaceMeta) {
            if (!AvailableProjects.SpaceIsAvailable(spaceMeta.SpaceId)) {
                if (!AppConfig.AppliedMods.HasFlag(WelveNixMods.WriteUserData)) {
                    throw new Exception("Cannot request access to space without rights to write user data.");
                }
                if (spaceMeta.AvailableProjectItem.IsDeleted) {
                    throw new SpaceIsDeletedException("Cannot request access to a deleted space.");
                }
                // Shares the space with the signed-in user, which needs WriteUserData rights
                // rather than the Preview rights used by ShareSelectedSpaceWithUser.
                await ShareSpaceWithUser(SignedUserData.Email, spaceMeta, false, WelveNixMods.WriteUserData);
            }
        }
         
        public static async Task PostAvailableProjects(List<AvailableProjectItem> availableProjects) {
            if (SyncingState.PostingAvailableSpaces) {
                throw new Exception("Already posting available spaces.");
            }
            if (SyncingState.SyncingAvailableSpaces) {
                throw new Exception("Cannot post available spaces while syncing them.");
            }
            // The flag is reset in finally, so a failed post does not block later posts.
            SyncingState.PostingAvailableSpaces = true;
            try {
                await WelveNixClientInterface.PostAvailableProjects(availableProjects);
            } finally {
                SyncingState.PostingAvailableSpaces = false;
            }
        }
        
        public static Task ProcessPermissions(SpaceMetaData spaceMetaData) {
            //New owner requested
            AvailableProjectItem projectItem = spaceMetaData.AvailableProjectItem;
            int countOwnerRequests = projectItem.SpacePermissions.Count((sp) =>
                sp.Permissions == SpacePermissionsClass.PermissionsEnum.OwnerRequest);
            // More than one OwnerRequest throws. Exactly one starts an ownership transfer, and
            // zero skips straight to revokes.
            if (countOwnerRequests > 1) {
                throw new Exception($"<color={WelveNixColors.RedHex}>Space cannot have more than one owner.</color>");
            } else if (countOwnerRequests == 1) {
                    
                string oldOwner = projectItem.CurrentOwnerEmail;
                string currentUser = SignedUserData.Email;

                //if the user is not the owner of the space, the permission cannot be granted
                if (oldOwner != currentUser) {
                    UserLog.AddMessage($"<color={WelveNixColors.RedHex}>You need to be the owner of the space to change the owner.</color>");
                    // This early return also skips the revoke handling below.
                    return Task.CompletedTask;
                }

                string newOwner = projectItem.SpacePermissions.First((sp) => sp.Permissions == SpacePermissionsClass.PermissionsEnum.OwnerRequest).SharedWith;

                if (oldOwner != newOwner) {
                    // The transfer runs only if the user confirms in the popup, and that work is
                    // not part of the returned task.
                    new PopupFloatingWindow("You are about to lose ownership of this space.", $"You are about to lose ownership of this space. The new owner will be {newOwner}. You will become Admin. Are you sure you want to continue?", "Yes", "Cancel", async () => {
                        projectItem.CurrentOwnerEmail = newOwner;
                        projectItem.AddPermission(new SpacePermissionsClass(oldOwner, SpacePermissionsClass.PermissionsEnum.Owner));
                        await PushAvailableSpacesListAndSpaceMetaToServer(spaceMetaData);
                    });
                }
            }
            
            //Handle removal of rights
            IEnumerable<Task> taskEnumerable = projectItem.SpacePermissions.Where((sp) =>
                sp.Permissions == SpacePermissionsClass.PermissionsEnum.RevokeRequest).ToList().Select(async (revokePermission) => {

                // IsDeleted is true only while the revoked user is patched, so their copy is
                // marked deleted, and then it is set back for the remaining users.
                projectItem.IsDeleted = true;
                await WelveNixClientInterface.PatchUserWithSpace(revokePermission.SharedWith, projectItem);
                projectItem.RemovePermission(revokePermission);
                projectItem.IsDeleted = false;
                UserAPIRead.UpdateUsersWithAccessList(spaceMetaData);
            });
            // The final ToList starts every revoke lambda at once, and the returned task completes
            // when all of them finish.
            return Task.WhenAll(taskEnumerable.ToList());       
        }

    }
}
