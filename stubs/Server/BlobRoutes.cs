// Stand-in for the app's REST gateway (container routes): container/{spaceId}/{path} HEAD, GET and
// PUT on the space's files in Azurite, and container/{spaceId}?restype=container to create a
// space's container (409 when it exists). HEAD and GET give Content-Length and Content-MD5.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace MelveNex.StandIn.Server
{
    /// <summary>
    /// Each route first passes a filter that answers Unauthorized when Http.CallerId returns null.
    /// It then hands spaceId and path from the URL to BlobStore unchanged. Missing metadata or
    /// content gives 404, and an unset content type is sent as application/octet-stream.
    /// </summary>
    public static class BlobRoutes
    {
        public static void Map(WebApplication app, TokenIssuer tokens, BlobStore blobs)
        {
            RouteGroupBuilder group = app.MapGroup("/container");
            group.AddEndpointFilter(async (context, next) =>
                Http.CallerId(context.HttpContext, tokens) == null ? Http.Unauthorized() : await next(context));

            group.MapPut("/{spaceId}", async (HttpContext ctx, string spaceId) =>
            {
                if (ctx.Request.Query["restype"] != "container")
                {
                    return Results.BadRequest("Expected ?restype=container.");
                }

                return await blobs.CreateContainer(spaceId)
                    ? Results.StatusCode(StatusCodes.Status201Created)
                    : Results.Conflict("The container already exists.");
            });

            group.MapMethods("/{spaceId}/{**path}", new[] { "HEAD" }, async (HttpContext ctx, string spaceId, string path) =>
            {
                var meta = await blobs.Meta(spaceId, path);
                if (meta == null)
                {
                    return Results.NotFound();
                }

                ctx.Response.ContentType = meta.Value.ContentType ?? "application/octet-stream";
                ctx.Response.ContentLength = meta.Value.Length;
                ctx.Response.Headers["Content-MD5"] = Convert.ToBase64String(meta.Value.Md5);
                return Results.Empty;
            });

            group.MapGet("/{spaceId}/{**path}", async (HttpContext ctx, string spaceId, string path) =>
            {
                var stored = await blobs.Read(spaceId, path);
                if (stored == null)
                {
                    return Results.NotFound();
                }

                ctx.Response.Headers["Content-MD5"] = Convert.ToBase64String(stored.Value.Md5);
                return Results.Bytes(stored.Value.Content, stored.Value.ContentType ?? "application/octet-stream");
            });

            group.MapPut("/{spaceId}/{**path}", async (HttpContext ctx, string spaceId, string path) =>
            {
                if (string.IsNullOrEmpty(path))
                {
                    return Results.BadRequest("Expected container/{spaceId}/{path}.");
                }

                await blobs.Write(spaceId, path, await Http.ReadBytes(ctx), ctx.Request.ContentType);
                return Results.StatusCode(StatusCodes.Status201Created);
            });
        }
    }
}
