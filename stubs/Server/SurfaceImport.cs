// Stand-in for the subsurface-le import service's own processing (route
// subsurface-le/v2/{import_string|import_binary}/{spaceId}/{file}): turns an uploaded DXF (its 3DFACE entities
// and polyface-mesh POLYLINEs) or OMF v1 file (its surface elements) into one triangle mesh in the WelveNix
// format the client loads (021 GetMeshesFromMultipleFiles, 023 RestStaticMeshes, 009 WelveNixMesh): a .json
// header and a .le body at static_mesh/{name} in the space's container, listed in the space_meta's
// static_data_address so the space shows it when it is opened next.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace MelveNex.StandIn.Server
{
    public static class SurfaceImport
    {
        /// <summary>
        /// Writes the file's mesh to the space and lists it in its space_meta; returns the data
        /// address ("static_mesh/{file name without extension}"), or null when the file holds no
        /// triangle or the space has no space_meta.
        /// </summary>
        public static async Task<string> Import(string spaceId, string fileName, byte[] content, BlobStore blobs,
            SpaceStore spaces)
        {
            var mesh = new Mesh();
            if (Path.GetExtension(fileName).Equals(".omf", StringComparison.OrdinalIgnoreCase))
            {
                ReadOmf(content, mesh);
            }
            else
            {
                ReadDxf(Encoding.UTF8.GetString(content), mesh);
            }

            JsonObject meta = SpaceStore.IsSafeId(spaceId)
                ? JsonNode.Parse(spaces.ReadMetaText(spaceId) ?? "null") as JsonObject
                : null;
            if (mesh.Triangles.Count == 0 || meta == null)
            {
                return null;
            }

            string name = Path.GetFileNameWithoutExtension(fileName);
            string address = "static_mesh/" + name;
            (JsonObject header, byte[] body) = mesh.ToWelveNix(name);
            await blobs.Write(spaceId, address + ".le", body, "application/octet-stream");
            await blobs.Write(spaceId, address + ".json", Encoding.UTF8.GetBytes(header.ToJsonString()), "application/json");

            JsonArray data = meta["content_addresses"]["static_data_address"].AsArray();
            if (!data.Any(a => (string)a == address))
            {
                data.Add(address);
                spaces.WriteMeta(spaceId, meta);
            }

            return address;
        }

        /// <summary>
        /// On the first start: the seed's DXF files (SpaceStore.SeedSurfaces, beside spaces.seed.json), imported into
        /// their seeded spaces as an upload is.
        /// </summary>
        public static void Seed(JsonObject surfaces, SpaceStore spaces, BlobStore blobs)
        {
            foreach ((string spaceId, JsonNode files) in surfaces)
            {
                foreach (JsonNode file in files.AsArray())
                {
                    string path = Path.Combine(AppContext.BaseDirectory, (string)file);
                    Import(spaceId, Path.GetFileName(path).Replace(".seed", ""), File.ReadAllBytes(path), blobs, spaces).GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// An ASCII DXF's ENTITIES section: each 3DFACE (corners 10-13/20-23/30-33; a triangle when
        /// the fourth corner repeats the third) and each POLYLINE flagged a polyface mesh (70 bit 64),
        /// whose VERTEX records are points (70 bit 64) or faces (70 bit 128, 1-based corners in
        /// 71-74, negative for a hidden edge), up to its SEQEND.
        /// </summary>
        private static void ReadDxf(string text, Mesh mesh)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            var entities = new List<(string Type, Dictionary<int, string> Codes)>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
                string value = lines[i + 1].Trim();
                if (code == 0)
                {
                    entities.Add((value, new Dictionary<int, string>()));
                }
                else if (entities.Count > 0)
                {
                    entities[^1].Codes[code] = value;
                }
            }

            string section = null;
            int polyfaceStart = -1;
            foreach ((string type, Dictionary<int, string> codes) in entities)
            {
                int flags = (int)Number(codes, 70);
                if (type == "SECTION")
                {
                    section = codes.GetValueOrDefault(2);
                }
                else if (section != "ENTITIES")
                {
                    continue;
                }
                else if (type == "3DFACE")
                {
                    Vector3[] corners = Enumerable.Range(0, 4).Select(c => Point(codes, 10 + c)).ToArray();
                    mesh.AddFace(corners[3] == corners[2] ? corners[..3] : corners);
                }
                else if (type == "POLYLINE")
                {
                    polyfaceStart = (flags & 64) != 0 ? mesh.Vertices.Count : -1;
                }
                else if (type == "VERTEX" && polyfaceStart >= 0 && (flags & 64) != 0)
                {
                    mesh.Vertices.Add(Point(codes, 10));
                }
                else if (type == "VERTEX" && polyfaceStart >= 0 && (flags & 128) != 0)
                {
                    int[] corners = Enumerable.Range(71, 4).Select(c => Math.Abs((int)Number(codes, c)))
                        .Where(c => c > 0).Select(c => polyfaceStart + c - 1).ToArray();
                    mesh.AddFan(corners);
                }
                else if (type == "SEQEND")
                {
                    polyfaceStart = -1;
                }
            }
        }

        private static double Number(Dictionary<int, string> codes, int code)
        {
            return codes.TryGetValue(code, out string value) ? double.Parse(value, CultureInfo.InvariantCulture) : 0;
        }

        private static Vector3 Point(Dictionary<int, string> codes, int xCode)
        {
            return new Vector3((float)Number(codes, xCode), (float)Number(codes, xCode + 10), (float)Number(codes, xCode + 20));
        }

        /// <summary>
        /// An OMF v1 file: the magic bytes 84 83 82 81, a 32-byte version, the project's 16-byte uid
        /// and the little-endian offset of the JSON that maps each uid to its object. Each
        /// SurfaceElement of the project whose geometry is a SurfaceGeometry gives its triangles,
        /// its vertices moved by the geometry's and the project's origins; arrays are zlib-packed at
        /// {start, length} in the file ("&lt;f8" vertices, "&lt;i8" triangles).
        /// </summary>
        private static void ReadOmf(byte[] content, Mesh mesh)
        {
            if (content.Length < 60 || BinaryPrimitives.ReadUInt32LittleEndian(content) != 0x81828384)
            {
                throw new InvalidDataException("Not an OMF v1 file.");
            }

            string projectUid = new Guid(content.AsSpan(36, 16), true).ToString();
            long jsonStart = BinaryPrimitives.ReadInt64LittleEndian(content.AsSpan(52, 8));
            JsonNode objects = JsonNode.Parse(content.AsSpan((int)jsonStart));
            JsonNode project = objects[projectUid];
            Vector3 projectOrigin = Origin(project);

            foreach (JsonNode elementUid in project["elements"].AsArray())
            {
                JsonNode element = objects[(string)elementUid];
                JsonNode geometry = (string)element["__class__"] == "SurfaceElement" ? objects[(string)element["geometry"]] : null;
                if ((string)geometry?["__class__"] != "SurfaceGeometry")
                {
                    continue;
                }

                Vector3 origin = projectOrigin + Origin(geometry);
                double[] xyz = OmfArray(content, objects[(string)geometry["vertices"]]);
                double[] triangles = OmfArray(content, objects[(string)geometry["triangles"]]);
                int first = mesh.Vertices.Count;
                for (int i = 0; i + 2 < xyz.Length; i += 3)
                {
                    mesh.Vertices.Add(origin + new Vector3((float)xyz[i], (float)xyz[i + 1], (float)xyz[i + 2]));
                }

                for (int i = 0; i + 2 < triangles.Length; i += 3)
                {
                    mesh.AddFan(new[] { first + (int)triangles[i], first + (int)triangles[i + 1], first + (int)triangles[i + 2] });
                }

                mesh.Part++;
            }
        }

        private static Vector3 Origin(JsonNode omfObject)
        {
            JsonArray origin = omfObject["origin"] as JsonArray;
            return origin == null ? Vector3.Zero : new Vector3((float)origin[0], (float)origin[1], (float)origin[2]);
        }

        private static double[] OmfArray(byte[] content, JsonNode omfArray)
        {
            JsonNode array = omfArray["array"];
            using var packed = new MemoryStream(content, (int)array["start"], (int)array["length"]);
            using var unpacked = new MemoryStream();
            using (var zlib = new ZLibStream(packed, CompressionMode.Decompress))
            {
                zlib.CopyTo(unpacked);
            }

            byte[] bytes = unpacked.ToArray();
            return (string)array["dtype"] switch
            {
                "<f8" => Enumerable.Range(0, bytes.Length / 8).Select(i => BitConverter.ToDouble(bytes, i * 8)).ToArray(),
                "<i8" => Enumerable.Range(0, bytes.Length / 8).Select(i => (double)BitConverter.ToInt64(bytes, i * 8)).ToArray(),
                string dtype => throw new InvalidDataException("Unread OMF array type " + dtype)
            };
        }

        /// <summary>Vertices and triangles, each triangle with the part (OMF element) it came from.</summary>
        private sealed class Mesh
        {
            public readonly List<Vector3> Vertices = new List<Vector3>();
            public readonly List<(int A, int B, int C, int Part)> Triangles = new List<(int, int, int, int)>();
            public int Part;

            public void AddFace(Vector3[] corners)
            {
                int first = Vertices.Count;
                Vertices.AddRange(corners);
                AddFan(Enumerable.Range(first, corners.Length).ToArray());
            }

            /// <summary>A convex polygon's corners as a fan of triangles.</summary>
            public void AddFan(int[] corners)
            {
                for (int i = 2; i < corners.Length; i++)
                {
                    Triangles.Add((corners[0], corners[i - 1], corners[i], Part));
                }
            }

            /// <summary>
            /// The WelveNix header and body: float vertices, the triangles' int indices, then the
            /// "id" cell attribute (the part of each triangle), by which the client makes one mesh
            /// a part.
            /// </summary>
            public (JsonObject Header, byte[] Body) ToWelveNix(string name)
            {
                var header = new JsonObject
                {
                    ["vertex_shape"] = new JsonArray(Vertices.Count, 3),
                    ["cell_shape"] = new JsonArray(Triangles.Count, 3),
                    ["vertex_attr_shape"] = new JsonArray(Vertices.Count, 0),
                    ["vertex_attr_names"] = new JsonArray(),
                    ["cell_attr_shape"] = new JsonArray(Triangles.Count, 1),
                    ["cell_attr_names"] = new JsonArray("id"),
                    ["meta_data"] = new JsonObject { ["name"] = name }
                };

                using var stream = new MemoryStream();
                using var writer = new BinaryWriter(stream);
                foreach (Vector3 v in Vertices)
                {
                    writer.Write(v.X);
                    writer.Write(v.Y);
                    writer.Write(v.Z);
                }

                foreach ((int a, int b, int c, int _) in Triangles)
                {
                    writer.Write(a);
                    writer.Write(b);
                    writer.Write(c);
                }

                foreach ((int A, int B, int C, int Part) triangle in Triangles)
                {
                    writer.Write((float)triangle.Part);
                }

                writer.Flush();
                return (header, stream.ToArray());
            }
        }
    }
}
