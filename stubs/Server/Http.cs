// Stand-in for the app's REST gateway (shared helpers): who is calling (the Bearer access token),
// reading JSON bodies, and the quoted-string answers the client strips of their quotes.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace MelveNex.StandIn.Server
{
    public static class Http
    {
        /// <summary>
        /// The account id of a valid Bearer token, or null. The access token is the bearer; an id
        /// token issued here is taken too, as B2C-backed gateways often do.
        /// </summary>
        public static string CallerId(HttpContext ctx, TokenIssuer tokens)
        {
            string header = ctx.Request.Headers.Authorization;
            const string prefix = "Bearer ";
            if (header == null || !header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string token = header.Substring(prefix.Length).Trim();
            return tokens.Check(token, "access") ?? tokens.Check(token, "id");
        }

        public static IResult Unauthorized()
        {
            return Results.Text("Sign in first: no valid access token.", "text/plain", statusCode: 401);
        }

        /// <summary>The JSON body, or null when it is empty or not JSON.</summary>
        public static async Task<JsonNode> ReadJson(HttpContext ctx)
        {
            string text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static async Task<byte[]> ReadBytes(HttpContext ctx)
        {
            using var ms = new MemoryStream();
            await ctx.Request.Body.CopyToAsync(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// A JSON string literal holding the URI, written as is: the client strips the first and
        /// last character instead of decoding JSON, so nothing inside may be escaped.
        /// </summary>
        public static IResult Quoted(Uri uri)
        {
            return Results.Text("\"" + uri.AbsoluteUri + "\"", "application/json");
        }

        public static IResult Json(JsonNode node, int status = 200)
        {
            return Results.Text(node.ToJsonString(), "application/json", statusCode: status);
        }
    }
}
