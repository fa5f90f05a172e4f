/*
 * Holds an authorization address and a redirect scheme for sign-up. The one public method throws
 * on every call, so it never returns a redirect result.
 */
using System;
using AOT;
using System.Threading.Tasks;

namespace MelveNex.Modules.IosWebView {
    public static class IosSignUp {
        static string text;
        private static string scheme = "welvenix-auth";
        private static string url = "https://login.identity.example/tenant.identity.example/oauth2/v2.0/authorize?p=B2C_1A_IOS_SIGN_UP&client_id=YOUR_CLIENT_ID&nonce=defaultNonce&redirect_uri=https%3A%2F%2Fwww.company.example%2Fle-auth-exit&scope=openid%20offline_access&response_type=code&prompt=login";
        static string externalResultString;

        /// <summary>
        /// Because the method is async, the exception is stored in the returned task and is raised
        /// when that task is awaited, not at the call itself.
        /// </summary>
        public static async Task<string> OpenWebAuthenticationSessionWithRedirectURL() {
            throw new Exception("Web auth session not implemented for this platform.");
        }
    }
}
