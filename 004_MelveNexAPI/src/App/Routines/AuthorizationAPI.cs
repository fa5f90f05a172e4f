/*
 * Wraps login, logout and token refresh for the app around the WelveNix client and the
 * authorization module. Each login path posts a credential: a user name and password, an auth
 * code, or the cached refresh token. It then hands the server reply to
 * AuthorizationInterface.ParseToken, whose bool becomes the result. After a login,
 * OnSuccessfulLoginInit stamps the signed user as the last modifier and starts a background loop
 * that re-posts the refresh token at half the token lifetime. That loop shares one
 * CancellationTokenSource with CancelAutomaticTokenRefresh and LogOut, and both of them stop it
 * through that source.
 */
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.Data.State;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.ContentAdditionalData;
using MelveNex.Modules.Authorization;
using MelveNex.Modules.AutoUpdate;
using MelveNex.Modules.IosWebView;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;

namespace MelveNex.API.App.Routines
{
    public static class AuthorizationAPI
    {
        /// <summary>
        /// Replaced by each start of the refresh loop and null before the first start, which is why
        /// cancellation uses a null-conditional call.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource;

        public static void CancelAutomaticTokenRefresh()
        {
            _cancellationTokenSource?.Cancel();
        }

        public static string LoginLoadingTokenName { get => WelveNixClientInterface.LoginLoadingTokenName; }

        /// <summary>
        /// Credentials are cached only when the token parsed. A server demand for a newer app
        /// version starts the update and reports failure, and every other exception also becomes
        /// false instead of reaching the caller.
        /// </summary>
        public static async Task<bool> ManualLogin(string userName, string pass, bool rememberAccountValue)
        {
            try
            {
                bool parsed = AuthorizationInterface.ParseToken(await WelveNixClientInterface.PostUserCredentials(userName, pass));
                if(parsed)
                    AuthorizationInterface.OnSuccessfulLoginCache(userName, pass, rememberAccountValue);
                return parsed;
            }
            catch (AppRequiresUpdateException e)
            {
                await AutoUpdateInterface.UpdateApp(e.RequiredVersion);
                return false;
            }
            catch 
            {
                return false;
            }
        }
        
        public static async Task<bool> OpenIosSignUpSessionAndLogin()
        {
            // Takes the text after the first "code=" up to the next parameter; a redirect
            // without it counts as a failed login.
            string redirect = await IosSignUp.OpenWebAuthenticationSessionWithRedirectURL();
            int codeStart = redirect?.IndexOf("code=") ?? -1;
            if (codeStart < 0)
                return false;
            // Skips the five characters of the marker; for example, a redirect ending in
            // code=abc&state=x yields abc.
            string code = redirect.Substring(codeStart + 5).Split('&', '#')[0];
            Debug.Log("code received");
            return await LoginWithAuthCode(code, false);
        }
        
        public static async Task<bool> LoginWithAuthCode(string code, bool rememberAccountValue)
        {
            try
            {
                Debug.Log("trying to Log in with auth code");
                // No exception type gets special handling here, so a version demand also just
                // becomes false, unlike in ManualLogin.
                bool logInSuccessful = AuthorizationInterface.ParseToken(await WelveNixClientInterface.PostAuthCode(code));
                Debug.Log("AuthCode Login successful: "+logInSuccessful);
                return logInSuccessful;
            }
            catch
            {
                return false;
            }
        }

        public static string RefreshLoadingTokenName { get => WelveNixClientInterface.RefreshLoadingTokenName; }

        public static async Task<bool> LoginWithRefreshTokenFromCache()
        {
            try
            {
                bool loggingIn = AuthorizationInterface.ParseToken(await WelveNixClientInterface.PostRefreshToken());
                // A successful refresh marks the app online again by clearing the lost-connection
                // and offline-mode flags.
                if (loggingIn)
                {
                    NetworkData.ServerConnectionLost = false;
                    PrimalOfflineModeState.Enabled = false;
                }
                return loggingIn;
            }
            catch (Exception e)
            {
                // Network errors and timeouts count as an ordinary failed refresh. A version
                // demand starts the app update. Anything else is rethrown unchanged to the caller.
                switch (e)
                {
                    case AppRequiresUpdateException requiresUpdateException:
                        await AutoUpdateInterface.UpdateApp(requiresUpdateException.RequiredVersion);
                        return false;
                    case HttpRequestException or SocketException or TaskCanceledException:
                        return false;
                    default:
                        throw;
                }

            }
        }

        public static void LogOut()
        {
            // Cancelling before clearing the session ends the loop's pending delay, so the loop
            // does not start another refresh after logout.
            CancelAutomaticTokenRefresh();
            AuthorizationInterface.LogOut();
        }

        private static NetworkSettings NetworkSettings => SettingsAppState.AppliedSettings.Network;
        
        public static Task<bool> CheckIfLicenseAndTokenMatch()
        {
            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Must run once SignedUserData holds the signed-in user, because its space ID is copied as
        /// the modifier stamped on new states and blocks. Any failure is logged and then rethrown.
        /// </summary>
        public static void OnSuccessfulLoginInit()
        {
            try
            {
                BaseState.LastModificationUser = SignedUserData.UserSpaceID;
                BaseBlock.LastModificationUser = SignedUserData.UserSpaceID;

                MelveNex.API.Content.Allocation.Workspace.LinkActiveUserToActiveWorkspace();
                
                InitiateAutomaticAuthTokenUpdatingCoroutine();
            }
            catch(Exception e)
            {
                Debug.LogError("Error in OnSuccessfulLoginInit: " + e);
                throw;
            }
        }

        internal static async void InitiateAutomaticAuthTokenUpdatingCoroutine()
        {
            // Converts seconds to milliseconds and halves them. For example, a 3600 s token gives
            // 1,800,000 ms, about 30 minutes. A lifetime under 10 s gives less than 5000 ms and
            // turns the loop off.
            int interval = NetworkData.AuthTokenValidForSeconds * 500;

            if (interval < 5000)
            {
                Debug.LogError($"the expiration time of the Token seems to be very small! Automatic updates are disabled");
                return;
            }

            // The token from this source is what CancelAutomaticTokenRefresh later cancels.
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _cancellationTokenSource.Token;

            while(true)
            {
                // Offline mode is checked once per cycle, before waiting, and it ends the loop for
                // good; nothing here restarts it.
                if (PrimalOfflineModeState.Enabled)
                {
                    return;
                }
                
                try
                {
                    // Cancellation during the wait throws TaskCanceledException, which the catch
                    // below turns into leaving the loop.
                    await Task.Delay(interval, cancellationToken);

                    if (await LoginWithRefreshTokenFromCache())
                    {
                        // The new refresh token is written to the device cache only when the
                        // remember-me setting is on and the user is logged in and not logging out.
                        if (NetworkSettings.RememberMe.Value &&
                            SignedUserData.LoggedIn &&
                            !SignedUserData.LoggingOut)
                        {
                            DeviceData.Data.refreshToken = NetworkData.RefreshToken;
                            LocalCache.Save();

                            Debug.Log("Authorization Token was updated.");
                        }
                    }
                    else
                    {
                        // A failed refresh does not stop the loop; the next attempt follows one
                        // interval later.
                        Debug.LogWarning("Authorization Token update failed!");
                    }
                }
                catch (TaskCanceledException)
                {
                    Debug.Log("Automatic token refresh cancelled");
                    break;
                }
            }
        }
    }
}
