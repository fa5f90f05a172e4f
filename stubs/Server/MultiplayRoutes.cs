// Stand-in for Unity Gaming Services' token exchange (/unity-services/auth/v1/token-exchange) and the Multiplay
// allocations API (/multiplay/v1/allocations/...), which ServerAllocator calls to have a dedicated server started
// for a space: the token exchange gives a bearer token for the Basic credentials sent, for the project and
// environment asked for; an allocation request bearing such a token is recorded and answered from what was sent.
// No server is started.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MelveNex.StandIn.Server
{
    public static class MultiplayRoutes
    {
        public static void Map(WebApplication app)
        {
            // Bearer token -> the project and environment it was given for.
            var tokens = new ConcurrentDictionary<string, string>();
            // Allocation id -> the request recorded.
            var allocations = new ConcurrentDictionary<string, JsonObject>();

            app.MapPost("/unity-services/auth/v1/token-exchange", (HttpContext ctx, string projectId, string environmentId) =>
            {
                string header = ctx.Request.Headers.Authorization;
                string credentials = header != null && header.StartsWith("Basic ") ? Decode(header.Substring(6)) : null;
                if (credentials == null || !credentials.Contains(':'))
                {
                    return Results.Text("Expected Basic credentials: key id and secret.", statusCode: StatusCodes.Status401Unauthorized);
                }

                string token = Guid.NewGuid().ToString("N");
                tokens[token] = projectId + "/" + environmentId;
                return Http.Json(new JsonObject { ["accessToken"] = token });
            });

            app.MapPost("/multiplay/v1/allocations/projects/{projectId}/environments/{environmentId}/fleets/{fleetId}/allocations",
                async (HttpContext ctx, string projectId, string environmentId, string fleetId) =>
                {
                    string header = ctx.Request.Headers.Authorization;
                    if (header == null || !header.StartsWith("Bearer ") ||
                        !tokens.TryGetValue(header.Substring(7), out string scope) || scope != projectId + "/" + environmentId)
                    {
                        return Results.Text("Expected a bearer token from the token exchange for this project and environment.",
                            statusCode: StatusCodes.Status401Unauthorized);
                    }

                    if (await Http.ReadJson(ctx) is not JsonObject request || (string)request["allocationId"] is not { Length: > 0 } allocationId)
                    {
                        return Results.BadRequest("Expected an allocation request with an allocationId.");
                    }

                    allocations[allocationId] = request;
                    Console.WriteLine($"Allocation {allocationId} recorded for fleet {fleetId}: {request.ToJsonString()}");
                    return Http.Json(new JsonObject
                    {
                        ["allocationId"] = allocationId,
                        ["href"] = $"{ctx.Request.Path}/{Uri.EscapeDataString(allocationId)}"
                    });
                });
        }

        private static string Decode(string base64)
        {
            try
            {
                return Encoding.ASCII.GetString(Convert.FromBase64String(base64.Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
