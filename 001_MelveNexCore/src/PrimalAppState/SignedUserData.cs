/*
 * Decodes the claims of a signed-in user's JWT and exposes them through static getters.
 * ParseAllFieldsFromToken must run first; until then the shared UserDetails returns null strings
 * and 0. UserDetails base64url-decodes the token's middle segment into a claims dictionary. It
 * then fills each field from a known claim key, or from a placeholder when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace MelveNex.Core.PrimalAppState
{
    public static class SignedUserData
    {
        /// <summary>
        /// One shared instance; each parse overwrites its fields.
        /// </summary>
        private static readonly UserDetails UserDetails = new UserDetails();
        public static bool LoggedIn = false;
        /// <summary>
        /// True while a logout is under way, so the token refresh does not save a new token.
        /// </summary>
        public static bool LoggingOut = false;

        [Obsolete]
        public static string UserId => UserDetails.UserId;
        public static string UserSpaceID => UserDetails.UserId;
        public static string License => UserDetails.License;
        public static string DisplayedName => UserDetails.DisplayedName;
        public static string Email => UserDetails.Email;
        public static long LicenseExpiration => UserDetails.LicenseExpiration;

        public static void ParseAllFieldsFromToken(string token)
        {
            UserDetails.ParseAllFieldsFromToken(token);
        }
    }
}

namespace MelveNex.Core.PrimalAppState
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    public class UserDetails
    {
        [Obsolete]
        public string FirstName { get; private set; }
        [Obsolete]
        public string LastName { get; private set; }
        public string UserId { get; private set; }
        public string DisplayedName { get; private set; }
        public string Email { get; private set; }
        public string License { get; private set; }
        public long LicenseExpiration;

        /// <summary>
        /// ExtractClaims runs first, so a malformed token throws before any field changes and the
        /// previous values remain.
        /// </summary>
        public void ParseAllFieldsFromToken(string token)
        {
            var claims = TokenHelper.ExtractClaims(token);

            UserId = claims.ContainsKey("sub") ? claims["sub"].ToString() : "Invalid user";
            DisplayedName = claims.ContainsKey("name") ? claims["name"].ToString() : "Invalid display name";
            FirstName = claims.ContainsKey("given_name") ? claims["given_name"].ToString() : "Not given";
            LastName = claims.ContainsKey("family_name") ? claims["family_name"].ToString() : "";

            License = claims.ContainsKey("extension_license") ? claims["extension_license"].ToString() : "";
            Email = claims.ContainsKey("signInNames.emailAddress")
                ? claims["signInNames.emailAddress"].ToString()
                : "Invalid email";

            // Newtonsoft returns JSON strings as string and integers as long, and a missing claim
            // becomes int 0, so every check below goes through ToString.
            var licenseExpiration = claims.ContainsKey("extension_license_exp")
                ? claims["extension_license_exp"]
                : 0;
            if (licenseExpiration.ToString() == "never")
            {
                LicenseExpiration = long.MaxValue;
            }
            else
            {
                // A date is parsed in the current culture and becomes whole seconds since
                // DateTime.MinValue: two days after it gives 1,728,000,000,000 ticks / 10,000,000
                // = 172,800.
                if (DateTime.TryParse(licenseExpiration.ToString(), out var parsedDate))
                {
                    LicenseExpiration = parsedDate.Ticks / TimeSpan.TicksPerSecond;
                    return;
                }

                // A plain integer is kept as-is in its own unit; anything else falls through to 0.
                if (long.TryParse(licenseExpiration.ToString(), out var parsedLong))
                {
                    LicenseExpiration = parsedLong;
                    return;
                }

                LicenseExpiration = 0;
            }
        }

        private static class TokenHelper
        {
            public static Dictionary<string, object> ExtractClaims(string token)
            {
                // Only the middle part of header.payload.signature holds the claims; a token
                // without a dot throws IndexOutOfRangeException.
                var payload = token.Split('.')[1];
                // Maps base64url's - and _ back to standard + and /.
                payload = payload.Replace('-', '+').Replace('_', '/');

                // Restores the = padding that base64url drops; for example, a 10-character payload
                // gets == to reach 12. A remainder of 1 is never valid base64, and
                // FromBase64String rejects it with FormatException.
                switch (payload.Length % 4)
                {
                    case 2:
                        payload += "==";
                        break;
                    case 3:
                        payload += "=";
                        break;
                    case 0:
                    case 1:
                        break;
                }

                var bytes = Convert.FromBase64String(payload);
                var count = bytes.Count();
                var json = Encoding.UTF8.GetString(bytes, 0, count);
                // Malformed JSON throws in JObject.Parse; nested claim values stay JSON tokens in
                // the dictionary.
                return JsonConvert.DeserializeObject<Dictionary<string, object>>(JObject.Parse(json).ToString());
            }
        }
    }
}
