/*
 * Registers the handlers that deep links can trigger by name, and provides the UI steps for
 * creating, copying and showing public sharing links and their QR codes. The handlers share state
 * through DeepLinkActivation.Instance. LoadSpace stores the fetched space metadata and the loaded
 * space there, and RequestAccessToSpace and ZoomToView read them back, so those two only do their
 * work after LoadSpace has run for the same SpaceId. Sharing-link refreshes fetch a new link, may
 * copy it, and show a warning popup while the user's setting allows it. Refreshing a view's link
 * also regenerates and uploads its QR code and queues the link for saving.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Settings;
using MelveNex.API.Content.Modification.Annotations;
using MelveNex.API.Content.Server;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Blocks;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.UI.Settings;
using WelveNia.Container.Advanced;
using WelveNia.Container.Blocks;
using Plugins.leDeepLinking.API;
using Plugins.leDeepLinking.AppState;
using UnityEngine;


using UIToolkitInterface = MelveNex.Modules.UIToolkitMelveNex.UIToolkitInterface;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using DeepLinkActivation = Plugins.leDeepLinking.AppState.DeepLinkActivation;
using PrimalAppState = MelveNex.Core.PrimalAppState;

namespace MelveNex.UI.UIActions.DeepLinkingUI
{
    public static class DeepLinkingUIActions
    {
        /// <summary>
        /// Maps action names to handlers; "LoadProject" is kept as a second key for LoadSpace, so a
        /// link naming either one runs the same method.
        /// </summary>
        private static readonly Dictionary<string, Func<Task>> PossibleActions =
            new Dictionary<string, Func<Task>>
            {
                { nameof(FallbackToGuestViewerLogin), FallbackToGuestViewerLogin },
                { "LoadProject",                      LoadSpace },
                { nameof(LoadSpace),                  LoadSpace },
                { nameof(RequestAccessToSpace),       RequestAccessToSpace },
                { nameof(ZoomToView),                 ZoomToView }
            };

        /// <summary>
        /// Target of the "Learn more" hyperlink in both sharing popups.
        /// </summary>
        private const string PublicSharingLinkDocsURL = "https://docs.example/public-sharing-link";
        public static void Setup()
        {
            foreach (KeyValuePair<string, Func<Task>> action in PossibleActions){
                // Copies each entry into the plugin's action table under the same name, which is
                // how the plugin reaches these private handlers.
                DeepLinkingAPI.PossibleActions.Add(action.Key, action.Value);
            }
        }

        private static async Task FallbackToGuestViewerLogin()
        {
            // There is nothing to do when a user is already signed in.
            if(PrimalAppState.SignedUserData.LoggedIn)
                return;

            // To avoid wait overflow errors
            await Async.WaitForFrames(5);
            // Waits for any login or token refresh in progress to finish, so a saved-token login
            // started elsewhere takes priority over the guest account.
            await Async.WaitUntilTrue(() => !UIActionsLogin.LoggingInOrRefreshing);
            await Async.WaitForFrames(5);

            // Checked again because the login that was awaited may have signed a user in
            // meanwhile.
            if(PrimalAppState.SignedUserData.LoggedIn) 
                return;


            // Signs in with the fixed guest viewer account, then switches the camera to orbit
            // mode.
            await UIActionsInterface.Login("guestviewer@example.com", "<GUEST_VIEWER_PASSWORD>");
            CameraActions.SetOrbitModeActive(true);
        }

        private static async Task LoadSpace()
        {
            // Loading needs a signed-in user; the failure is only logged, not thrown, so the task
            // completes normally.
            if(!PrimalAppState.SignedUserData.LoggedIn)
            {
                Debug.LogError("Deep link cannot load space because not logged in.");
                return;
            }

            // Fetches the metadata for the space id carried by the activated link.
            var instanceSpaceMeta = await UserAPI.GETProjectMetaData(DeepLinkActivation.Instance.SpaceId);

            if(instanceSpaceMeta.AvailableProjectItem.IsDeleted)
            {
                GlobalAppState.UserLog.AddMessage("Link targets a deleted space.");
                // Besides the user-facing message, this throws, so the space is never selected or
                // loaded.
                throw new SpaceIsDeletedException($"Space with ID {instanceSpaceMeta.SpaceId} has been deleted.");
            }

            await SelectionAPI.SelectSpaceMeta(instanceSpaceMeta);
            // Stored here so RequestAccessToSpace can read the metadata later.
            DeepLinkActivation.Instance.SpaceMeta = instanceSpaceMeta;

            // Each Task.Yield returns control to the caller and resumes later, which splits
            // selection, loading and camera focus into separate continuations.
            await Task.Yield();
            // The loaded space is kept for ZoomToView, which compares its SpaceId with the link's.
            DeepLinkActivation.Instance.Space     = await UIActionsInterface.LoadSpace(instanceSpaceMeta);

            await Task.Yield();
            await CameraActions.FocusSelection(false);
        }

        private static async Task RequestAccessToSpace()
        {
            if(!PrimalAppState.SignedUserData.LoggedIn)
            {
                Debug.LogError("Deep link cannot request access to space because not logged in.");
                return;
            }

            // Access is requested only when InstanceMods has the OfflineMod flag; in every other
            // configuration the method returns here.
            if(!AppConfig.InstanceMods.HasFlag(WelveNixMods.OfflineMod))
            {
                //Don't request access if we load from Local
                return;
            }

            // Reads the metadata that LoadSpace stored; a deleted space gets no access request.
            if(DeepLinkActivation.Instance.SpaceMeta.AvailableProjectItem.IsDeleted)
                return;

            UserAPI.RequestAccessToSpaceIfNotAvailable(DeepLinkActivation.Instance.SpaceMeta);
        }

        private static async Task ZoomToView()
        {
            MelveNexSpace space = DeepLinkActivation.Instance.Space;

            if(space == null)
            {
                Debug.LogError("Deep link cannot zoom to view because the space is not loaded.");
                return;
            }

            // Guards against a space left over from another link: the loaded space must be the one
            // this activation names.
            if(space.SpaceId != DeepLinkActivation.Instance.SpaceId)
            {
                Debug.LogError("Deep link cannot zoom to view because unexpected state.");
                return;
            }

            // Looks up the view block by the id carried in the link, then zooms the camera to it.
            AnnotationViewBlock viewBlock = AnnotationsBlocksActionsAPI.FindView(space, DeepLinkActivation.Instance.ViewBlockId);
            await AnnotationsBlocksActionsAPI.ZoomTo(viewBlock);
        }

        public static async Task RefreshSharingLink(SpaceMetaData spaceMeta, int daysUntilExpiration, bool copyUrl)
        {
            // Asks the plugin for a fresh link valid for daysUntilExpiration days; a null result
            // means creation failed and becomes an exception.
            SharingLink link = await DeepLinkingAPI.GetNewSharingLink(spaceMeta, daysUntilExpiration);

            if (link == null)
                throw new Exception("Failed to create sharing link.");

            // With copyUrl false the link is created but the clipboard is left alone; the popup
            // below depends only on the setting.
            if (copyUrl)
            {
                GUIUtility.systemCopyBuffer = link.Url;
                GlobalAppState.UserLog.AddMessage("Copied public sharing link to clipboard");
            }

            if (GlobalAppState.GlobalSettingsState.AppliedInstance.GUIContent.ShowPopUpPublicLink.Value)
                ShowPublicSharingLinkWarningPopUp(link);
        }

        public static async Task RefreshSharingLink(AnnotationViewBlock view, int daysUntilExpiration)
        {
            // The new URL is written into view.SharingLink, so success is judged by that URL being
            // non-empty.
            await DeepLinkingAPI.GetNewUrlAndSetInSharingLink(view, daysUntilExpiration);

            if (string.IsNullOrEmpty(view.SharingLink.Url))
                throw new Exception("Failed to create sharing link.");

            // Set cached code to null so that a new code gets fetched when activating screenshot button.
            view.SharingLink.Code = null;
            // Regenerates the QR code for the new URL; the returned task is not awaited, so this
            // method continues while the code is fetched and uploaded.
            ViewCreateQRCodeScreenShot(view);
            
            // Project sharing link should be persistent as soon as it is generated.
            // Otherwise, when user copies the link, it won't get saved.
            // This causes the app to generate a new link every time it's copied.
            view.QueueSharingLinkUpdate();
            
            // Refreshes the inspector only when it shows this view (the selected block) in a view control.
            if (GlobalAppState.GlobalSelector.IsSelected(view) && UIToolkitInterface.SelectedBlockControl is ViewBlockControl viewBlockControl)
            {
                viewBlockControl.UpdateControl(view);
            }
        }

        /// <summary>
        /// Same copy-and-warn steps as RefreshSharingLink with copyUrl true, applied to a link that
        /// already exists.
        /// </summary>
        public static void CopySharingLinkToClipboard(SharingLink link)
        {
            GUIUtility.systemCopyBuffer = link.Url;
            GlobalAppState.UserLog.AddMessage("Copied public sharing link to clipboard");

            if (GlobalAppState.GlobalSettingsState.AppliedInstance.GUIContent.ShowPopUpPublicLink.Value)
                ShowPublicSharingLinkWarningPopUp(link);
        }

        /// <summary>
        /// Warns that anyone holding the link gains access; with ExpirationDaysFromNow of 7 the
        /// text reads "The link expires in 7 days."
        /// </summary>
        private static void ShowPublicSharingLinkWarningPopUp(SharingLink link)
        {
            var learnMoreLink = new HyperLink("Learn more", PublicSharingLinkDocsURL);
            // The checkbox stores the inverse: ticking "Do not show this message again" sets
            // ShowPopUpPublicLink to false in the GUI-bound settings, and pressing Okay saves the
            // applied settings.
            var popup = new PopupFloatingWindow("Public sharing link created",
                                                $"\nThe public sharing link {link.Url} has been copied to your system clipboard." +
                                                "You can now share it with others outside of this app and they will be directed to your content in this app.\n\n" +
                                                "Anyone who activates the link will gain access to the space." +
                                                $"The link expires in {link.ExpirationDaysFromNow} days." +
                                                $" {learnMoreLink}",
                                                "Okay",
                                                onAccept: () => { SettingsAPI.SaveAppliedSettings(); },
                                                checkboxLabel: "Do not show this message again",
                                                onCheckboxValueChanged: newValue => { SettingsControlBindings.GUIBoundSettings.GUIContent.ShowPopUpPublicLink.Value = !newValue; });

            popup.SetIcon("icons-white/link.png");

            // The hyperlink text is already inside the message string; it is registered to the
            // popup's message label here because that label exists only once the popup is built.
            learnMoreLink.LateRegisterToLabel(popup._popupMessage);
        }

        /// <summary>
        /// Shows link.Code, the cached QR texture, at half scale with the same Learn more link;
        /// ViewCreateQRCodeScreenShot is what fills Code.
        /// </summary>
        public static void ShowQRCodePopup(SharingLink link)
        {
            var learnMoreLink = new HyperLink("Learn more", PublicSharingLinkDocsURL);

            var popup = new PopupFloatingWindow("QR code for public sharing link",
                                                "\nYou can share this code for others to scan outside of this app and they will be directed to your content in this app.\n\n" +
                                                "Anyone who scans the code may gain access to the space." +
                                                $"The code expires in {link.ExpirationDaysFromNow} days." +
                                                $" {learnMoreLink}",
                                                "Done",
                                                image: link.Code,
                                                imageScale: 0.5f);

            popup.SetIcon("icons-white/link.png");

            learnMoreLink.LateRegisterToLabel(popup._popupMessage);
        }

        public static void ProcessDeepLinkFromClipboard()
        {
            // Takes whatever text is on the system clipboard; no format check is made here, and
            // the plugin parses it.
            string deepLink = GUIUtility.systemCopyBuffer;

            Debug.Log($"Processing deep link from clipboard: {deepLink}");

            ProcessDeepLink(deepLink);
        }

        /// <summary>
        /// Declared async void, so ProcessDeepLinkFromClipboard returns before the login and the
        /// processing finish.
        /// </summary>
        private static async void ProcessDeepLink(string deepLink)
        {
            // When signed out, tries the remembered token first, then hands the link to the plugin
            // whether or not that login succeeded.
            if (!PrimalAppState.SignedUserData.LoggedIn)
            {
                Debug.Log("Logging in with saved token.");

                GlobalAppState.UserLog.AddMessage("Trying to log in with remembered token.");
                await UIActionsInterface.TryLoginWithSavedToken();
            }

            DeepLinkingAPI.ProcessDeepLink(deepLink);
        }

        /// <summary>
        /// Fetches a QR texture for the view's current URL, caches it on the sharing link, and
        /// uploads it as a PNG stored under the link id and the view's space id.
        /// </summary>
        internal static async Task ViewCreateQRCodeScreenShot(AnnotationViewBlock blockView)
        {
            var sharingLink = blockView.SharingLink;
            Texture2D code = await DeepLinkingAPI.GetNewQRCode(blockView.SharingLink.Url);
            // Caching replaces the null set by RefreshSharingLink, so ShowQRCodePopup can display
            // the new code.
            sharingLink.Code = code;
                
            await ServerActionsAPI.PutImageInBlobTask(ImageType.QrCode, 
                                                      blockView.SharingLink.Code.EncodeToPNG(), 
                                                      blockView.SharingLink.Id,
                                                      blockView.SpaceId);
        }
    }
}
