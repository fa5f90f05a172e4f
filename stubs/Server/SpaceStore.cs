// Stand-in for the app's REST gateway (data part): each user's available-projects list and each
// space's space_meta, kept as JSON files in the data folder (a new one gets the spaces of spaces.seed.json).
// Unknown fields are kept as sent.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace MelveNex.StandIn.Server
{
    public sealed class SpaceStore
    {
        private static readonly Regex SafeId = new Regex("^[A-Za-z0-9_.@-]{1,200}$");
        private readonly object _gate = new object();
        private readonly string _projectsDir;
        private readonly string _metaDir;

        /// <summary>
        /// The meshes spaces.seed.json lists under "surfaces" (space id to DXF files beside it) when this start gave a new
        /// data folder the seeded spaces; else null.
        /// </summary>
        public JsonObject SeedSurfaces { get; private set; }

        public SpaceStore(string dataDir)
        {
            bool first = !Directory.Exists(Path.Combine(dataDir, "space_meta"));
            _projectsDir = Directory.CreateDirectory(Path.Combine(dataDir, "available_projects")).FullName;
            _metaDir = Directory.CreateDirectory(Path.Combine(dataDir, "space_meta")).FullName;
            if (first)
            {
                Seed();
            }
        }

        /// <summary>
        /// On the first start: the spaces of spaces.seed.json, their space_meta and their items in the users' lists.
        /// </summary>
        private void Seed()
        {
            JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "spaces.seed.json")));
            SeedSurfaces = seed["surfaces"].AsObject();
            foreach (JsonNode meta in seed["space_meta"].AsArray())
            {
                WriteMeta((string)meta["id"], meta.DeepClone());
            }

            foreach ((string userId, JsonNode spaceIds) in seed["available_projects"].AsObject())
            {
                foreach (JsonNode spaceId in spaceIds.AsArray())
                {
                    AddOrReplaceProject(userId, JsonNode.Parse(ReadMetaText((string)spaceId))["available_project_item"].DeepClone().AsObject());
                }
            }
        }

        /// <summary>True for an id that may name a file (no path separators, no "..").</summary>
        public static bool IsSafeId(string id)
        {
            return id != null && SafeId.IsMatch(id) && !id.Contains("..");
        }

        public JsonArray ReadProjects(string userId)
        {
            lock (_gate)
            {
                string path = Path.Combine(_projectsDir, userId + ".json");
                return File.Exists(path) ? (JsonArray)JsonNode.Parse(File.ReadAllText(path)) : new JsonArray();
            }
        }

        public void WriteProjects(string userId, JsonArray projects)
        {
            lock (_gate)
            {
                WriteFile(Path.Combine(_projectsDir, userId + ".json"), projects);
            }
        }

        /// <summary>Adds the item to the user's list, or replaces the item with the same project_id.</summary>
        public void AddOrReplaceProject(string userId, JsonObject item)
        {
            lock (_gate)
            {
                JsonArray projects = ReadProjects(userId);
                string spaceId = (string)item["project_id"];
                JsonNode existing = projects.FirstOrDefault(p => (string)p?["project_id"] == spaceId);
                if (existing != null)
                {
                    projects[projects.IndexOf(existing)] = item;
                }
                else
                {
                    projects.Add(item);
                }

                WriteProjects(userId, projects);
            }
        }

        public string ReadMetaText(string spaceId)
        {
            string path = Path.Combine(_metaDir, spaceId + ".json");
            lock (_gate)
            {
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        public void WriteMeta(string spaceId, JsonNode meta)
        {
            lock (_gate)
            {
                WriteFile(Path.Combine(_metaDir, spaceId + ".json"), meta);
            }
        }

        private static void WriteFile(string path, JsonNode node)
        {
            string temp = path + ".tmp";
            File.WriteAllText(temp, node.ToJsonString());
            File.Move(temp, path, true);
        }
    }
}
