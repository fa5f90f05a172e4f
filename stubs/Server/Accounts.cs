// Stand-in for the app's REST gateway (sign-in part): the accounts it holds and the tokens it
// issues. Tokens are HS256 JWTs signed with a key kept in the data folder; the id token carries
// the user's claims and no licence claim, so the licence is always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MelveNex.StandIn.Server
{
    /// <summary>
    /// AccountStore reads every account once, in its constructor. If accounts.json is missing, it
    /// first copies the seed file into place. The file may hold a bare JSON array or an object with
    /// an accounts array, and it uses snake_case names. TokenIssuer creates a random 32-byte key
    /// file on first use and reads it on later starts, so tokens stay valid across restarts while
    /// signing.key is kept. Check recomputes the HMAC over header and payload and compares it in
    /// constant time. It then requires the asked token_use and an exp not yet past, and returns the
    /// sub claim. The id token shares the access token's lifetime.
    /// </summary>
    public sealed class Account
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
    }

    /// <summary>
    /// The accounts file of the data folder (accounts.json), seeded from accounts.seed.json on
    /// the first start.
    /// </summary>
    public sealed class AccountStore
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            ReadCommentHandling = JsonCommentHandling.Skip,
            WriteIndented = true
        };

        private readonly List<Account> _accounts;

        public AccountStore(string dataDir)
        {
            string path = Path.Combine(dataDir, "accounts.json");
            if (!File.Exists(path))
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, "accounts.seed.json"), path);
            }

            JsonNode root = JsonNode.Parse(File.ReadAllText(path),
                documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            JsonNode list = root is JsonArray ? root : root["accounts"];
            _accounts = list.Deserialize<List<Account>>(JsonOptions);
        }

        /// <summary>Finds the account by user name or e-mail (case-insensitive) and checks the password.</summary>
        public Account SignIn(string userName, string password)
        {
            Account account = FindByName(userName);
            if (account == null || password == null)
            {
                return null;
            }

            bool same = CryptographicOperations.FixedTimeEquals(
                Encoding.UTF8.GetBytes(account.Password ?? ""), Encoding.UTF8.GetBytes(password));
            return same ? account : null;
        }

        public Account FindByName(string userNameOrEmail)
        {
            if (string.IsNullOrEmpty(userNameOrEmail))
            {
                return null;
            }

            return _accounts.FirstOrDefault(a =>
                string.Equals(a.UserName, userNameOrEmail, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(a.Email, userNameOrEmail, StringComparison.OrdinalIgnoreCase));
        }

        public Account FindById(string id)
        {
            return _accounts.FirstOrDefault(a => a.Id == id);
        }
    }

    /// <summary>
    /// Issues and checks the gateway's tokens: access and refresh tokens (checked here) and the id
    /// token (read by the client, which only decodes it).
    /// </summary>
    public sealed class TokenIssuer
    {
        public const int AccessTokenSeconds = 3600;
        public const int RefreshTokenSeconds = 14 * 24 * 3600;
        private const string Issuer = "http://127.0.0.1/melvenex-gateway-stand-in";

        private readonly byte[] _key;

        public TokenIssuer(string dataDir)
        {
            string path = Path.Combine(dataDir, "signing.key");
            if (!File.Exists(path))
            {
                File.WriteAllText(path, Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));
            }

            _key = Convert.FromBase64String(File.ReadAllText(path).Trim());
        }

        /// <summary>The sign-in answer: the flat JSON fields the client's ParseToken reads.</summary>
        public Dictionary<string, string> IssueAll(Account account, string clientId)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var idClaims = new JsonObject
            {
                ["iss"] = Issuer,
                ["aud"] = clientId ?? "",
                ["sub"] = account.Id,
                ["name"] = account.Name,
                ["given_name"] = account.GivenName,
                ["family_name"] = account.FamilyName,
                ["signInNames.emailAddress"] = account.Email,
                ["token_use"] = "id",
                ["iat"] = now,
                ["nbf"] = now,
                ["exp"] = now + AccessTokenSeconds
            };

            return new Dictionary<string, string>
            {
                ["access_token"] = Sign(Claims(account.Id, "access", now, AccessTokenSeconds)),
                ["id_token"] = Sign(idClaims),
                ["refresh_token"] = Sign(Claims(account.Id, "refresh", now, RefreshTokenSeconds)),
                ["token_type"] = "Bearer",
                ["expires_in"] = AccessTokenSeconds.ToString(),
                ["refresh_token_expires_in"] = RefreshTokenSeconds.ToString(),
                ["scope"] = "openid offline_access"
            };
        }

        /// <summary>The account id a valid, unexpired token of the given use names, or null.</summary>
        public string Check(string token, string use)
        {
            string[] parts = (token ?? "").Split('.');
            if (parts.Length != 3)
            {
                return null;
            }

            byte[] expected = HMACSHA256.HashData(_key, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]));
            byte[] given;
            try
            {
                given = FromBase64Url(parts[2]);
            }
            catch (FormatException)
            {
                return null;
            }

            if (!CryptographicOperations.FixedTimeEquals(expected, given))
            {
                return null;
            }

            JsonNode claims = JsonNode.Parse(FromBase64Url(parts[1]));
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if ((string)claims["token_use"] != use || (long)claims["exp"] < now)
            {
                return null;
            }

            return (string)claims["sub"];
        }

        private static JsonObject Claims(string sub, string use, long now, int seconds)
        {
            return new JsonObject
            {
                ["iss"] = Issuer,
                ["sub"] = sub,
                ["token_use"] = use,
                ["jti"] = Guid.NewGuid().ToString("N"),
                ["iat"] = now,
                ["exp"] = now + seconds
            };
        }

        private string Sign(JsonObject claims)
        {
            string header = ToBase64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = ToBase64Url(Encoding.UTF8.GetBytes(claims.ToJsonString()));
            byte[] signature = HMACSHA256.HashData(_key, Encoding.ASCII.GetBytes(header + "." + payload));
            return header + "." + payload + "." + ToBase64Url(signature);
        }

        private static string ToBase64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            string s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }
}
