// Stand-in for the app's REST gateway (sign-in routes): /user/v5/login_b2c_license signs in the
// accounts it holds (password grant, or a refresh token it issued). A wrong password answers 400
// with a flat JSON body naming "password"; it never answers 410. The licence is always refused.
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MelveNex.StandIn.Server
{
    public static class AuthRoutes
    {
        public static void Map(WebApplication app, AccountStore accounts, TokenIssuer tokens)
        {
            app.MapPost("/user/v5/login_b2c_license", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType)
                {
                    return Error("invalid_request", "The body must be application/x-www-form-urlencoded.");
                }

                IFormCollection form = await ctx.Request.ReadFormAsync();
                string grant = form["grant_type"];
                Account account;
                switch (grant)
                {
                    case "password":
                        account = accounts.SignIn(form["username"], form["password"]);
                        if (account == null)
                        {
                            return Error("invalid_grant", "The username or password is incorrect.");
                        }

                        break;
                    case "refresh_token":
                        account = accounts.FindById(tokens.Check(form["refresh_token"], "refresh"));
                        if (account == null)
                        {
                            return Error("invalid_grant", "The refresh token has expired or is not valid.");
                        }

                        break;
                    default:
                        return Error("unsupported_grant_type", $"Grant type '{grant}' is not supported.");
                }

                return Results.Json(tokens.IssueAll(account, form["client_id"]));
            });

            // Only the iOS sign-up would use it; this stand-in hands out no authorization codes.
            app.MapPost("/user/v2/AuthCode2Token", () =>
                Error("unsupported_grant_type", "This stand-in issues no authorization codes."));
        }

        /// <summary>The flat JSON error body the client parses into Dictionary&lt;string,string&gt;.</summary>
        private static IResult Error(string error, string description)
        {
            return Results.Json(new Dictionary<string, string>
            {
                ["error"] = error,
                ["error_description"] = description
            }, statusCode: StatusCodes.Status400BadRequest);
        }
    }
}
