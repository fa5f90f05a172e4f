// Stand-in for the app's REST gateway: a small ASP.NET Core program serving, at "/", the routes
// the client sends (sign-in, licence, available projects, space_meta, sharing, cloning, SAS
// hand-outs, container files, imports) on 127.0.0.1 only. Its data lives in a data folder; the
// files of the spaces live in the Azurite blob service. It also stands in for two outside services the client
// calls: the geomodel compute (GeomodelRoutes) and Unity's token exchange and Multiplay allocations (MultiplayRoutes).
//
//   dotnet MelveNex.StandIn.Server.dll [--port 5080 | --urls http://127.0.0.1:5080]
//       [--data <folder>] [--blob http://127.0.0.1:10000/devstoreaccount1]
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MelveNex.StandIn.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args });

            string port = builder.Configuration["port"];
            string urls = port != null
                ? "http://127.0.0.1:" + port
                : builder.Configuration["urls"] ?? "http://127.0.0.1:5080";
            foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                if (new Uri(url).Host != "127.0.0.1")
                {
                    Console.Error.WriteLine($"Refusing {url}: the gateway stand-in listens on 127.0.0.1 only.");
                    return 2;
                }
            }

            builder.WebHost.UseUrls(urls);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            string dataDir = Path.GetFullPath(builder.Configuration["data"]
                                              ?? Path.Combine(Path.GetTempPath(), "melvenex-gateway"));
            Directory.CreateDirectory(dataDir);
            string blobEndpoint = builder.Configuration["blob"] ?? "http://127.0.0.1:10000/" + BlobStore.DevAccount;

            var accounts = new AccountStore(dataDir);
            var tokens = new TokenIssuer(dataDir);
            var spaces = new SpaceStore(dataDir);
            var blobs = new BlobStore(blobEndpoint);
            if (spaces.SeedSurfaces != null) SurfaceImport.Seed(spaces.SeedSurfaces, spaces, blobs);

            WebApplication app = builder.Build();
            app.MapGet("/", () => "MelveNex REST gateway stand-in");
            AuthRoutes.Map(app, accounts, tokens);
            DataRoutes.Map(app, accounts, tokens, spaces, blobs);
            BlobRoutes.Map(app, tokens, blobs);
            GeomodelRoutes.Map(app);
            MultiplayRoutes.Map(app);

            app.Start();
            string bound = string.Join(";", app.Services.GetRequiredService<IServer>()
                .Features.Get<IServerAddressesFeature>().Addresses);
            Console.WriteLine($"Gateway stand-in listening on {bound} (data {dataDir}, blob {blobEndpoint})");
            app.WaitForShutdown();
            return 0;
        }
    }
}
