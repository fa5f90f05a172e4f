/*
 * Connects the login screen and account menu to the authorization, settings and space-state
 * layers. Every sign-in path (cached refresh token, typed credentials, iOS sign-up session) ends
 * in OnLogin, which checks the license, pulls the user space, fills the user GUI and may offer a
 * welcome or restore-session pop-up. LogOut undoes this: it saves and unloads spaces, clears
 * authorization and returns the display to the logged-out state. Shared state sits in static
 * app-state holders such as SignedUserData, GlobalAppState.NetworkData and the bound settings, not
 * in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelveNex.API.App.Routines;
using MelveNex.API.App.Routines.Settings;
using MelveNex.API.Content.Server;
using MelveNex.API.Content.Server.ImagesManager;
using MelveNex.API.Content.Server.State;
using MelveNex.API.Selection;
using MelveNex.API.User;
using MelveNex.AppState;
using MelveNex.Core;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.GUI;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.Data.State;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Helpers;
using MelveNex.Core.PrimalAppState;
using MelveNex.Core.PrimalRoutines;
using MelveNex.Modules.Guides;
using MelveNex.Modules.WelveNixClient;
using MelveNex.Modules.SpacesHelper;
using MelveNex.Modules.UIToolkitMelveNex;
using MelveNex.UI.Settings;
using WelveNia.Container.Advanced;
using WelveNia.InputControls.Buttons;
using Humanizer;
using Plugins.leDeepLinking.AppState;
using UnityEngine;
using UnityEngine.UIElements;
using Application = UnityEngine.Application;
using MelveNex.API.App.Routines.Mods;
using MelveNex.Core.Data.Settings;
using GlobalAppState = MelveNex.Core.GlobalAppState;
using DeepLinkActivation = Plugins.leDeepLinking.AppState.DeepLinkActivation;

namespace MelveNex.UI.UIActions
{
    /// <summary>
    /// This is a bridge class between the UI and the AppState logic. This class handles the App authentication (login/logout) methods.
    /// </summary>
    public static class UIActionsLogin
    {
        private static Texture2D _offlineUserImage;
        /// <summary>
        /// Delegate invoked by OnLogin on a plain login when it is non-null and the welcome pop-up
        /// setting allows it; it is never assigned in this class.
        /// </summary>
        public static Action ShowWelcomeWindow;

        /// <summary>
        /// On success it runs OnLogin and then leaves the login panel. On failure it shows the
        /// server's response message in the login failure label, as ManualLogin does.
        /// </summary>
        internal static async Task OpenIosSignUpSessionAndLogin()
        {
            bool signupResult = await AuthorizationAPI.OpenIosSignUpSessionAndLogin();
            if (signupResult)
            {
                await OnLogin();
                LeaveLoginPanel();
                GlobalAppState.UserLog.AddMessage("Logged in.");
            }
            else
            {
                GlobalAppState.UserLog.AddMessage("Failed to log in.");
                Debug.LogWarning("Login failed.");
                UIToolkitElements.LoginFailureMessage.style.visibility = Visibility.Visible;
                UIToolkitElements.LoginFailureMessage.text = GlobalAppState.NetworkData.LoginResponseMessage;
            }
        }

        /// <summary>
        /// Reads the current text of the user and password fields and passes them unchanged to
        /// ManualLogin.
        /// </summary>
        internal static async Task ReadCredentialsAndLogin()
        {
            string user = UIToolkitElements.LoginUser.value;
            string pass = UIToolkitElements.LoginPassword.value;
            await ManualLogin(user, pass);
        }

        /// <summary>
        /// Entry point for automatic sign-in. The network panel shows offline until a login
        /// succeeds. Without RememberMe it goes straight to the login panel. With RememberMe it
        /// tries the cached refresh token, and any exception from that attempt is logged and also
        /// ends at the login panel.
        /// </summary>
        internal static async Task StandardLoginProcedure()
        {
            UIActionsOfflineMode.SetNetworkPanelInfoToOffline();

            // This reads the GUI-bound RememberMe value, which LeaveLoginPanel writes and LogOut
            // clears.
            bool shouldRememberUser = SettingsControlBindings.GUIBoundSettings.Network.RememberMe.Value;
            if (!shouldRememberUser)
            {
                await OpenLoginPanel();
                return;
            }

            try
            {
                bool validAccess = await TryLoginWithSavedToken();
                if (validAccess)
                {
                    // A successful OnLogin has already run inside TryLoginWithSavedToken, so only
                    // the display state is switched here.
                    UIToolkitInterface.SetDisplayStateAfterLeavingLogin();
                }
                else
                {
                    await OpenLoginPanel();
                    UIToolkitElements.LoginFailureMessage.style.visibility = Visibility.Visible;
                    UIToolkitElements.LoginFailureMessage.text = GlobalAppState.NetworkData.LoginResponseMessage;
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("Auto login failed.");
                await OpenLoginPanel();
            }
        }


        
        private static string LoginLoadingTokenName => AuthorizationAPI.LoginLoadingTokenName;
        private static string RefreshLoadingTokenName => AuthorizationAPI.RefreshLoadingTokenName;
        /// <summary>
        /// True while any current loading token has the login or refresh token name, so callers can
        /// tell that an authorization round trip is still in progress.
        /// </summary>
        public static bool LoggingInOrRefreshing => LoadingToken.CurrentLoadingTokens.Any(token => token.name.Equals(LoginLoadingTokenName) || token.name.Equals(RefreshLoadingTokenName));

        /// <summary>
        /// Registers a login loading token and closes the sign-in window before calling the server.
        /// The finally block completes the token even when the cached-token call or OnLogin throws.
        /// That exception then reaches the catch in StandardLoginProcedure.
        /// </summary>
        internal static async Task<bool> TryLoginWithSavedToken()
        {
            var loadingToken = new LoadingToken(LoginLoadingTokenName, true);
            GlobalAppState.UserLog.AddMessage(loadingToken);
            UIToolkitInterface.Close(UIToolkitElements.SigninWindow);
            bool validAccess = false;
            try
            {
                validAccess = await AuthorizationAPI.LoginWithRefreshTokenFromCache();
                if (validAccess)
                {
                    await OnLogin();
                    GlobalAppState.UserLog.AddMessage("Logged in.");
                }
                else
                {
                    GlobalAppState.UserLog.AddMessage("Failed to log in.");
                    Debug.LogWarning("Login failed.");
                }
            }
            finally
            {
                loadingToken.Complete();
            }

            return validAccess;
        }

        /// <summary>
        /// RememberMe is read from the applied settings and passed to AuthorizationAPI.ManualLogin.
        /// On success the login panel is left only after OnLogin has finished.
        /// </summary>
        internal static async Task ManualLogin(string user, string pass)
        {
            bool rememberMe = SettingsAppState.AppliedSettings.Network.RememberMe.Value;
            GlobalAppState.UserLog.AddMessage(LoginLoadingTokenName);

            bool authorizationResult = await AuthorizationAPI.ManualLogin(user, pass, rememberMe);
            if (authorizationResult)
            {
                await OnLogin();
                LeaveLoginPanel();
                GlobalAppState.UserLog.AddMessage("Logged in.");
            }
            else
            {
                GlobalAppState.UserLog.AddMessage("Failed to log in.");
                Debug.LogWarning("Login failed.");
                UIToolkitElements.LoginFailureMessage.style.visibility = Visibility.Visible;
                UIToolkitElements.LoginFailureMessage.text = GlobalAppState.NetworkData.LoginResponseMessage;
            }
        }

        /// <summary>
        /// Marks the network button with the small-thumbnail style class and puts the same texture
        /// into every user image element and into the network button's icon.
        /// </summary>
        private static void ApplyUserImageEverywhere(Texture2D userImage)
        {
            UIToolkitElements.NetworkButton.AddToClassList("user-thumbnail-small");
            UIToolkitElements.UserImage.ForEach(element => ImagesManager.ApplyThumbnail(element, userImage));
            ImagesManager.ApplyThumbnail(UIToolkitElements.NetworkButton.Icon, userImage);
        }

        /// <summary>
        /// Shared post-authorization sequence; the order matters. Offline mode and the
        /// lost-connection flag are cleared and settings are saved before the license check. When
        /// the license no longer matches the token, LogOut is started and the rest is skipped.
        /// Otherwise the user space is pulled, and metadata is requested for the first available
        /// project, if there is one. The user GUI is filled, multiplayer is set up, and LoggedIn is
        /// set before mods are applied.
        /// </summary>
        private static async Task OnLogin()
        {
            PrimalOfflineModeState.Enabled = false;
            GlobalAppState.NetworkData.ServerConnectionLost = false;
            SettingsAPI.SaveAppliedSettings();
            bool doesLicenseMatch = await AuthorizationAPI.CheckIfLicenseAndTokenMatch();
            if (!doesLicenseMatch)
            {
                LogOut("License have changed. Please log in again.");
                return;
            }
            AuthorizationAPI.OnSuccessfulLoginInit();
            await PullUserSpaceFromCloud();
            if (AvailableProjects.List.Count > 0)
                UserAPI.GETProjectMetaData(AvailableProjects.List[0]);
            FillUserGUI();
            MultiplayerAPI.Setup();

            SignedUserData.LoggedIn = true;
            ModsAPI.ApplyMods();

            // DownTreeSpaces of the user space, read after the cloud pull, decide the deep-link
            // and restore-session branches below.
            var userProjects = MelveNexHierarchy.UserSpace.DownTreeSpaces;

            if (DeepLinkActivation.Instance != null)
            {
                // To avoid 'Authentication Error' message, after logging in through deep link:
                foreach (var project in userProjects)
                {
                    // Access is requested only for projects whose MetaData equals the deep link's
                    // SpaceMeta; with no match nothing is requested.
                    if(project.MetaData == DeepLinkActivation.Instance.SpaceMeta)
                        UserAPI.RequestAccessToSpaceIfNotAvailable(DeepLinkActivation.Instance.SpaceMeta);
                }
            }

            // The welcome branch is taken only when a welcome window is assigned to show; otherwise the restore pop-up may come.
            else if (ShowWelcomeWindow != null && SettingsAppState.AppliedSettings.GUIContent.ShowPopUpWelcome.Value
                     && !AppConfig.AppliedMods.HasFlag(WelveNixMods.PM)
                     && !GlobalAppState.SessionData.WasAppOpenedViaUri)
                ShowWelcomeWindow?.Invoke();

            else if (
                !GlobalAppState.SessionData.WasAppOpenedViaUri
                && userProjects.Count == 0
                && !ModsAPI.AppliedMods.HasFlag(WelveNixMods.PM))
            {
                // This branch runs only with no deep link, no URI launch, no user projects and
                // without the PM mod. The restore pop-up then also needs its setting enabled and a
                // user space state that reports children.
                var userState = MelveNexHierarchy.UserSpace.SpaceState;

                if (SettingsAppState.AppliedSettings.GUIContent.ShowPopUpRestoreSession.Value &&
                    userState.AreChildren)
                    ShowRestoreLastSessionPanel();
            }
        }

        /// <summary>
        /// Starts the project-list sync and the user-space state pull together and awaits both. If
        /// either fails, the failure surfaces from this await once both tasks have completed.
        /// </summary>
        private static async Task PullUserSpaceFromCloud()
        {
            await Task.WhenAll(new List<Task>
                {
                    UserAPI.SyncAvailableProjects(),
                    StateSetterAPI.PullAndSetProjectState(MelveNexHierarchy.UserSpace)
                }
            );
        }

        /// <summary>
        /// Builds a rich-text prompt from the first project transform's space name and the state's
        /// last-modification time. The time is stored as Unix seconds, converted to local time and
        /// humanized, e.g. a timestamp from two hours back reads "2 hours ago".
        /// </summary>
        private static void ShowRestoreLastSessionPanel()
        {
            var space = MelveNexHierarchy.UserSpace;
            var spaceState = space.SpaceState;
            string spaceName = spaceState.ProjectsTransforms.FirstOrDefault().SpaceName;
            spaceName = $"<color=#E0AB4CFF><b><size=14>{spaceName}</size></b></color>";
            DateTimeOffset dto = DateTimeOffset.FromUnixTimeSeconds(spaceState.LastModificationTimeStamp);
            string lastModificationTimeStamp = dto.LocalDateTime.Humanize();
            lastModificationTimeStamp = $"<b>{lastModificationTimeStamp}</b>";
            string message = $"Do you want to restore session from {lastModificationTimeStamp} - Space {spaceName}";

            // The checkbox callback inverts its value: ticking "Do not show this message again"
            // (true) sets ShowPopUpRestoreSession to false.
            _ = new PopupFloatingWindow("Restore Session", message, "Restore", "Cancel",
                RestoreLastSession, null,
                "Do not show this message again",
                newValue => { SettingsControlBindings.GUIBoundSettings.GUIContent.ShowPopUpRestoreSession.Value = !newValue; });

            //-----local-----//
            async void RestoreLastSession()
            {
                SettingsAPI.SaveAppliedSettings();
                try
                {
                    await RestoreSession.RestoreLastSessionProjects(spaceState.ProjectsTransforms);
                }
                catch (Exception e)
                {
                    Debug.LogError("Last session could not be restored.");
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Writes the signed-in user's name, initials, license and expiry into the panels, shows
        /// the account buttons, marks the cloud status Online, and starts the user image load
        /// without awaiting it.
        /// </summary>
        internal static void FillUserGUI()
        {
            UIToolkitElements.UserNameLabels.ForEach(label => label.text = SignedUserData.DisplayedName);

            // Initials example: "Ada Lovelace" splits into two words, giving "AL". "Plato" has one
            // word, so its first two characters "Pl" are used. An empty name yields an empty
            // string.
            char[] initials = SignedUserData.DisplayedName.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length <= 1
                ? SignedUserData.DisplayedName.Take(2).ToArray()
                : SignedUserData.DisplayedName.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => s[0]).Take(2).ToArray();

            UIToolkitElements.UserInitials.text = new string(initials);
            UIToolkitElements.UserLicense.ForEach(label => label.text = SignedUserData.License);
            UIToolkitElements.UserPanelLogoutButton.style.display = DisplayStyle.Flex;
            UIToolkitElements.UserPanelAccountEditButton.style.display = DisplayStyle.Flex;
            UIToolkitElements.UserPanelDeleteAccountButton.style.display = DisplayStyle.Flex;

            // LicenseExpiration is in seconds since 0001-01-01; 0 is unknown and long.MaxValue never.
            string licenseExpirationDate = SignedUserData.LicenseExpiration <= 0 || SignedUserData.LicenseExpiration >= DateTime.MaxValue.Ticks / TimeSpan.TicksPerSecond
                ? "Aliens Take Over"
                : new DateTime(SignedUserData.LicenseExpiration * TimeSpan.TicksPerSecond).Humanize();

            UIToolkitElements.AboutLicenseLabel.text =
                $"License: {SignedUserData.License} licensed to {SignedUserData.Email} until {licenseExpirationDate}.";

            UIToolkitElements.CloudConnectionStatus.text = $"<color={WelveNixColors.GreenHex}>Online</color>";

            // Every sign-in fills the user GUI again; each button keeps one click handler.
            UIToolkitElements.AddUserImage.ForEach(iconButtonWithLabel =>
            {
                // Removing before adding keeps exactly one subscription per button, however many
                // times FillUserGUI runs.
                iconButtonWithLabel.Button.clicked -= AddUserImage;
                iconButtonWithLabel.Button.clicked += AddUserImage;
            });

            // The discard lets FillUserGUI return before the image download finishes;
            // LoadAndApplyUserImage handles its own exceptions.
            _ = LoadAndApplyUserImage();
        }

        /// <summary>
        /// The picture is kept where ImagesManager reads the user image first (the thumbnails by
        /// the user's id), so a later sign-in in this run shows it.
        /// </summary>
        private static async void AddUserImage()
        {
            string filePath = await FileExplorer.ExploreForFilePath();
            // An empty path is taken as a cancelled file dialog, and nothing is loaded or
            // uploaded.
            if (filePath.Equals(""))
            {
                GlobalAppState.UserLog.AddMessage("User image file selection was canceled.");
                return;
            }

            byte[] imageBytes = FilesHelper.LoadBytesFromLocalFile(filePath);
            Texture2D userImage = ImagesHelper.LoadTextureFromByteArray(imageBytes);
            // The thumbnail is stored locally and applied to the UI before the upload is awaited,
            // so the new picture appears even while the push to the server is still running.
            SpaceThumbnails.SetThumbnail(SignedUserData.UserSpaceID, userImage);
            ApplyUserImageEverywhere(userImage);
            await ServerActionsAPI.PushImageToServer(ImageType.User, imageBytes, MelveNexHierarchy.UserSpace);
        }

        /// <summary>
        /// With no user space id it logs and applies nothing. With no thumbnail id, or when the
        /// fetch throws, the bundled default user icon is used. The finally block applies whichever
        /// texture was chosen.
        /// </summary>
        private static async Task LoadAndApplyUserImage()
        {
            MelveNexSpace userSpace = MelveNexHierarchy.UserSpace;
            string spaceId = userSpace?.SpaceId;
            string thumbnailId = SignedUserData.UserSpaceID;
            if(spaceId == null)
            {
                Debug.LogWarning("Cannot find user image with null spaceId");
                return;
            }
            
            Texture2D userImage = null;
            if (thumbnailId == null)
            {
                Debug.LogWarning("Cannot find user image with null thumbnailId");
                userImage = MelveNexLoader.Addressable<Texture2D>("icons-white/user.png");
                ApplyUserImageEverywhere(userImage);
                return;
            }
            
            try
            {
                userImage = await ImagesManager.GetUserImageFromId(thumbnailId);
            }
            catch (ResourceNotFoundException)
            {
                Debug.LogWarning($"No resource found for user image with spaceId {spaceId} and thumbnailId {thumbnailId}");
                userImage = MelveNexLoader.Addressable<Texture2D>("icons-white/user.png");
            }
            catch (Exception e)
            {
                Debug.LogError($"Failed to find user image with spaceId {spaceId} and thumbnailId {thumbnailId} because of exception: {e}");
                userImage = MelveNexLoader.Addressable<Texture2D>("icons-white/user.png");
            }
            finally
            {
                ApplyUserImageEverywhere(userImage);
            }
        }

        /// <summary>
        /// Only the display state is set to logged out here; stored credentials and RememberMe are
        /// left as they are.
        /// </summary>
        internal static async Task OpenLoginPanel() { await UIToolkitInterface.SetDisplayStateToLoggedOut(); }

        /// <summary>
        /// Copies the Remember Account toggle into the bound RememberMe setting before switching
        /// the display. This decides whether the next StandardLoginProcedure tries the cached
        /// token.
        /// </summary>
        public static void LeaveLoginPanel()
        {
            SettingsControlBindings.GUIBoundSettings.Network.RememberMe.Value = UIToolkitElements.RememberAccount.Toggle.value;
            UIToolkitInterface.SetDisplayStateAfterLeavingLogin();
        }

        private static NetworkSettings NetworkSettings => SettingsControlBindings.GUIBoundSettings.Network;

        /// <summary>
        /// Waits one second, then sets LoggingOut for the whole teardown and turns RememberMe off
        /// so the next start goes to the login panel. The order matters: the user space state is
        /// pushed only while still logged in, and loaded projects are removed, or pending syncs
        /// flushed, before authorization is cleared. Mods are reapplied after
        /// AuthorizationAPI.LogOut.
        /// </summary>
        internal static async Task LogOut(string reason = "")
        {
            await Task.Delay(1000);
            GlobalAppState.UserLog.AddMessage("Logging out. " + reason);
            SignedUserData.LoggingOut = true;
            NetworkSettings.RememberMe.Value = false;

            await SelectionAPI.ResetSelection();
            // This push is not awaited.
            if (SignedUserData.LoggedIn) PushStateAPI.SaveAndPushUserSpaceState();

            if (MelveNexHierarchy.AnySpaceIsLoaded)
                await UIActionsWorkspace.RemoveAllProjects(false);
            else
                await ServerSyncerComponent.SyncAllNow();

            AuthorizationAPI.LogOut();
            await GuidesInterface.End();
            ModsAPI.ApplyMods();
            UIActionsOfflineMode.SetNetworkPanelInfoToOffline();
            await UIToolkitInterface.SetDisplayStateToLoggedOut();

            SignedUserData.LoggingOut = false;
            GlobalAppState.UserLog.AddMessage("Logged out. " + reason);

            // Clearing the deep link last sends the next OnLogin down the welcome or restore
            // branches instead of the deep-link branch.
            DeepLinkActivation.Instance = null;
        }

        /// <summary>
        /// Opens the profile-update page in the browser with the current id token appended as
        /// id_token_hint. It then offers an immediate logout, because the changes only show after
        /// the next login.
        /// </summary>
        internal static void ShowChangeUserDataFlow()
        {
            // ReSharper disable once StringLiteralTypo
            const string baseUrl =
                "https://identity.example/tenant.example/oauth2/v2.0/authorize?" +
                "p=B2C_1A_PROFILE_UPDATE&" +
                "client_id=YOUR_PROFILE_CLIENT_ID&" +
                "nonce=defaultNonce&" +
                "redirect_uri=https%3A%2F%2Fwww.company.example%2Fle-finish&" +
                "scope=openid&" +
                "response_type=id_token&" +
                "prompt=login";

            // The token is appended as it is, without URL escaping.
            string idToken = GlobalAppState.NetworkData.IdToken;

            Application.OpenURL(baseUrl + "&id_token_hint=" + idToken);

            _ = new PopupFloatingWindow(
                "Update User Data ",
                "changes to the user data will be reflected after the next login",
                "Log out now", "Cancel",
                () => _ = LogOut());
        }

        /// <summary>
        /// Same pattern as ShowChangeUserDataFlow, using the license-entry policy, so a changed
        /// license takes effect after logging in again.
        /// </summary>
        internal static void ShowEnterLicenseFlow()
        {
            // ReSharper disable once StringLiteralTypo
            const string baseUrl =
                "https://identity.example/tenant.example/oauth2/v2.0/authorize?" +
                "p=B2C_1A_ENTER_LICENSE&" +
                "client_id=YOUR_PROFILE_CLIENT_ID&" +
                "nonce=defaultNonce&" +
                "redirect_uri=https%3A%2F%2Fwww.company.example%2Fle-finish&" +
                "scope=openid&" +
                "response_type=id_token&" +
                "prompt=login";

            string idToken = GlobalAppState.NetworkData.IdToken;

            Application.OpenURL(baseUrl + "&id_token_hint=" + idToken);

            _ = new PopupFloatingWindow(
                "Update User Data ",
                "changes to the License will be reflected after the next login",
                "Log out now", "Cancel",
                () => _ = LogOut());
        }

        /// <summary>
        /// Nothing happens until Delete is clicked in the pop-up. The deletion page then opens
        /// without an id token hint, and the app logs out.
        /// </summary>
        internal static void ShowAccountDeletionFlow()
        {
            // ReSharper disable once StringLiteralTypo
            const string baseUrl =
                "https://identity.example/tenant.example/oauth2/v2.0/authorize?" +
                "p=B2C_1A_DELETE_MY_ACCOUNT&" +
                "client_id=YOUR_ACCOUNT_CLIENT_ID&" +
                "nonce=defaultNonce&" +
                "redirect_uri=https%3A%2F%2Fwww.company.example%2Fle-auth-exit&" +
                "scope=openid&" +
                "response_type=id_token&" +
                "prompt=login";

            // Async void because it is handed to the pop-up as its confirm callback; the browser
            // opens before LogOut's one-second delay starts.
            async void DeleteAccount()
            {
                Application.OpenURL(baseUrl);
                await LogOut();
            }

            _ = new PopupFloatingWindow(
                "Delete Account",
                "When clicking 'Delete' you will be logged out and forwarded to a website where you can delete your account.",
                "Delete",
                "Cancel",
                DeleteAccount);
        }
    }
}
