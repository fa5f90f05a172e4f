using System;
using System.Collections.Generic;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.PrimalAppState;
using UnityEngine;

namespace MelveNex.Modules.Authorization
{
    /// <summary>
    /// Reads the sign-in answer into the session (NetworkData tokens, SignedUserData claims) and
    /// clears it again on log out.
    /// </summary>
    public static class AuthorizationInterface
    {
        /// <summary>
        /// True when the answer carries an id token whose claims could be read. A refused sign-in
        /// answers with an error body instead (e.g. "error_description"), which gives false.
        /// </summary>
        public static bool ParseToken(Dictionary<string, string> response)
        {
            if (response == null || !response.TryGetValue("id_token", out string idToken) || string.IsNullOrEmpty(idToken))
            {
                if (response != null && response.TryGetValue("error_description", out string error))
                {
                    Debug.LogWarning("Sign-in refused: " + error);
                }

                return false;
            }

            try
            {
                SignedUserData.ParseAllFieldsFromToken(idToken);
            }
            catch (Exception e)
            {
                Debug.LogError("The id token could not be read: " + e.Message);
                NetworkData.LoginResponseMessage = "The server answered with an unreadable token.";
                return false;
            }

            NetworkData.IdToken = idToken;
            NetworkData.AccessToken = response.TryGetValue("access_token", out string accessToken) && !string.IsNullOrEmpty(accessToken)
                ? accessToken
                : idToken;

            if (response.TryGetValue("refresh_token", out string refreshToken) && !string.IsNullOrEmpty(refreshToken))
            {
                NetworkData.RefreshToken = refreshToken;
            }

            if (response.TryGetValue("expires_in", out string expiresIn) && int.TryParse(expiresIn, out int seconds))
            {
                NetworkData.AuthTokenValidForSeconds = seconds;
            }

            return true;
        }

        /// <summary>
        /// Keeps the user name, and the refresh token only when the user asked to be remembered.
        /// The password is never written to disk.
        /// </summary>
        public static void OnSuccessfulLoginCache(string userName, string password, bool rememberAccount)
        {
            NetworkData.UserName = userName;
            DeviceData.Data.userName = userName;
            DeviceData.Data.refreshToken = rememberAccount ? NetworkData.RefreshToken : "";
            LocalCache.Save();
        }

        public static void LogOut()
        {
            SignedUserData.LoggedIn = false;

            NetworkData.Password = "";
            NetworkData.RefreshToken = "";
            NetworkData.IdToken = null;
            NetworkData.AccessToken = null;
            NetworkData.Client.DefaultRequestHeaders.Authorization = null;
            NetworkData.AuthTokenValidForSeconds = 0;

            DeviceData.Data.refreshToken = "";
            LocalCache.Save();
        }
    }
}
