// Stand-in for the app's REST gateway (data routes under data-flows-le and subsurface-le): the
// per-user available-projects list, space_meta per space, sharing, the clone orchestration, the
// licence (always "User not found"), SAS hand-outs on Azurite and the import/processing uploads
// (DXF and OMF imports are turned into meshes by SurfaceImport; process_surface parts are only stored).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace MelveNex.StandIn.Server
{
    /// <summary>
    /// All routes share one filter that refuses the request when Http.CallerId returns null, so
    /// handlers that call it again get a caller id. The space_meta, share and clone routes check
    /// space ids with SpaceStore.IsSafeId before touching the store. Cloning answers 403 unless the
    /// body's user_id is the caller's. It takes the source item from the space_meta or, failing
    /// that, from the caller's own list. It writes a copied space_meta only when the source had
    /// one, copies the blobs, and only then adds the item to the caller's list. The id in the clone
    /// answer is a fresh random value, separate from the new space id. An import is turned into a
    /// mesh only after StoreImport finds the upload.
    /// </summary>
    public static class DataRoutes
    {
        private const string E = "/data-flows-le/v3";

        public static void Map(WebApplication app, AccountStore accounts, TokenIssuer tokens, SpaceStore spaces,
            BlobStore blobs)
        {
            // Every data route needs a signed-in caller.
            RouteGroupBuilder group = app.MapGroup("");
            group.AddEndpointFilter(async (context, next) =>
                Http.CallerId(context.HttpContext, tokens) == null ? Http.Unauthorized() : await next(context));

            group.MapGet(E + "/available_projects", (HttpContext ctx) =>
                Http.Json(spaces.ReadProjects(Http.CallerId(ctx, tokens))));

            group.MapPost(E + "/available_projects", async (HttpContext ctx) =>
            {
                if (await Http.ReadJson(ctx) is not JsonArray list)
                {
                    return Results.BadRequest("Expected the whole list of available projects (a JSON array).");
                }

                spaces.WriteProjects(Http.CallerId(ctx, tokens), list);
                return Results.Ok();
            });

            group.MapGet(E + "/space_meta/{spaceId}", (string spaceId) =>
            {
                if (!SpaceStore.IsSafeId(spaceId))
                {
                    return Results.BadRequest("Bad space id.");
                }

                string meta = spaces.ReadMetaText(spaceId);
                return meta == null ? Results.NotFound("No space_meta for " + spaceId) : Results.Text(meta, "application/json");
            });

            group.MapPost(E + "/space_meta/{spaceId}", async (HttpContext ctx, string spaceId) =>
            {
                if (!SpaceStore.IsSafeId(spaceId) || await Http.ReadJson(ctx) is not JsonObject meta)
                {
                    return Results.BadRequest("Expected a space id and a space_meta JSON object.");
                }

                spaces.WriteMeta(spaceId, meta);
                return Results.Ok();
            });

            group.MapPost(E + "/share_space/{email}", async (HttpContext ctx, string email) =>
            {
                Account target = accounts.FindByName(email);
                if (target == null)
                {
                    return Results.NotFound("User not found");
                }

                if (await Http.ReadJson(ctx) is not JsonObject item || !SpaceStore.IsSafeId((string)item["project_id"]))
                {
                    return Results.BadRequest("Expected an available project item with a project_id.");
                }

                spaces.AddOrReplaceProject(target.Id, item);
                return Results.Ok("Space shared with " + email);
            });

            group.MapPost(E + "/CloneSpaceOrchestration_HttpStart", async (HttpContext ctx) =>
            {
                string callerId = Http.CallerId(ctx, tokens);
                JsonNode body = await Http.ReadJson(ctx);
                string userId = (string)body?["user_id"];
                string sourceId = (string)body?["project_id"];
                if (!SpaceStore.IsSafeId(sourceId))
                {
                    return Results.BadRequest("Expected user_id and project_id.");
                }

                if (userId != callerId)
                {
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                string newId = await CloneSpace(accounts.FindById(callerId), sourceId, spaces, blobs);
                return newId == null
                    ? Results.NotFound("No space " + sourceId)
                    : Http.Json(new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["project_id"] = newId }, 202);
            });

            // The licence is always refused: the client maps this plain answer to the free licence.
            group.MapGet(E + "/licenses", () => Results.Text("User not found", "text/plain"));

            group.MapGet(E + "/get_blob_sas/{container}/{**path}", (string container, string path) =>
                string.IsNullOrEmpty(path)
                    ? Results.BadRequest("Expected get_blob_sas/{container}/{blob path}.")
                    : Http.Quoted(blobs.BlobReadSas(container, path)));

            group.MapPost(E + "/upload_le", async (HttpContext ctx) =>
            {
                string spaceId = (string)(await Http.ReadJson(ctx))?["space_id"];
                return string.IsNullOrEmpty(spaceId)
                    ? Results.BadRequest("Expected {\"id\",\"space_id\",\"owner_id\"}.")
                    : Http.Quoted(await blobs.ContainerWriteSas(BlobStore.ContainerName(spaceId)));
            });

            // v3 (subsurface importer) and v2 (DXF importer): the client uploads "{project}/{id}".
            group.MapPost("/data-flows-le/{version}/upload_file/{kind}", async (HttpContext ctx) =>
            {
                string spaceId = (string)(await Http.ReadJson(ctx))?["project"];
                return string.IsNullOrEmpty(spaceId)
                    ? Results.BadRequest("Expected {\"id\",\"project\",\"owner_id\"}.")
                    : Http.Quoted(await blobs.ContainerWriteSas(BlobStore.ImportsContainer));
            });

            group.MapPost("/subsurface-le/v2/{kind}/{spaceId}/{fileName}", async (string kind, string spaceId, string fileName) =>
            {
                if (kind != "import_string" && kind != "import_binary")
                {
                    return Results.NotFound();
                }

                byte[] uploaded = await blobs.StoreImport(spaceId, fileName);
                if (uploaded == null)
                {
                    return Results.NotFound($"Nothing uploaded at {spaceId}/{fileName}");
                }

                string address = await SurfaceImport.Import(spaceId, fileName, uploaded, blobs, spaces);
                return address == null
                    ? Results.UnprocessableEntity($"No triangle surface in {fileName}, or no space_meta for {spaceId}")
                    : Results.Accepted(null, new Dictionary<string, string> { ["stored"] = "imports/" + fileName, ["data_address"] = address });
            });

            // Processing surfaces is the real server's work; this stand-in stores the parts.
            group.MapPost(E + "/process_surface", async (HttpContext ctx) =>
            {
                string spaceId = ctx.Request.Query["project_id"];
                string dataId = ctx.Request.Query["data_id"];
                if (string.IsNullOrEmpty(spaceId) || !SpaceStore.IsSafeId(dataId) || !ctx.Request.HasFormContentType)
                {
                    return Results.BadRequest("Expected project_id, data_id and a multipart body.");
                }

                var stored = new JsonArray();
                foreach (IFormFile file in (await ctx.Request.ReadFormAsync()).Files)
                {
                    using var ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    string path = $"raw/{dataId}/{Path.GetFileName(file.FileName)}";
                    await blobs.Write(spaceId, path, ms.ToArray(), file.ContentType);
                    stored.Add(path);
                }

                return Http.Json(new JsonObject { ["stored"] = stored });
            });
        }

        /// <summary>
        /// Copies a space for the caller: a new id, the space_meta and the files, and a new item at
        /// the end of the caller's list. Null when the source space is unknown.
        /// </summary>
        private static async Task<string> CloneSpace(Account caller, string sourceId, SpaceStore spaces, BlobStore blobs)
        {
            JsonObject sourceMeta = JsonNode.Parse(spaces.ReadMetaText(sourceId) ?? "null") as JsonObject;
            JsonNode sourceItem = sourceMeta?["available_project_item"] ??
                                  spaces.ReadProjects(caller.Id).FirstOrDefault(p => (string)p?["project_id"] == sourceId);
            if (sourceItem is not JsonObject)
            {
                return null;
            }

            string newId = Guid.NewGuid().ToString("N");
            string now = DateTime.UtcNow.ToString("o");
            var item = (JsonObject)sourceItem.DeepClone();
            item["project_id"] = newId;
            item["owner_id"] = caller.Id;
            item["displayed_owner"] = caller.Email;
            item["original_property_id"] = sourceId;
            item["cloned_date"] = now;
            item["creation_date"] = now;
            item["space_permissions"] = new JsonArray();
            item["is_deleted"] = false;
            item.Remove("shared_with");

            if (sourceMeta != null)
            {
                var meta = (JsonObject)sourceMeta.DeepClone();
                meta["available_project_item"] = item.DeepClone();
                meta["id"] = newId;
                meta["owner"] = caller.Id;
                spaces.WriteMeta(newId, meta);
            }

            await blobs.CopySpace(sourceId, newId);
            spaces.AddOrReplaceProject(caller.Id, item);
            return newId;
        }
    }
}
