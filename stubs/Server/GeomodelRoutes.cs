// Stand-in for the geomodel compute service (/gempy/compute) that GeoModelingAPI posts a geomodel's GemPy input
// to: no interpolation, but for each surface of the input a plane fitted (least squares) through its surface
// points, spanning the grid's extent. The answer is one WelveNix object, its header JSON and its .le body each
// after its int32 length, whose triangles carry their surface's index as the cell attribute "id".
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace MelveNex.StandIn.Server
{
    public static class GeomodelRoutes
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/gempy/compute", async (HttpContext ctx) =>
            {
                JsonNode input = await Http.ReadJson(ctx);
                float[][] points = input?["interpolation_input"]?["surface_points"]?["sp_coords"]?.Deserialize<float[][]>();
                int[] perSurface = input?["input_data_descriptor"]?["number_of_points_per_surface"]?.Deserialize<int[]>();
                float[] extent = input?["interpolation_input"]?["grid"]?["extent"]?.Deserialize<float[]>();
                if (points == null || perSurface == null || extent?.Length != 6 || perSurface.Sum() != points.Length)
                {
                    return Results.BadRequest("Expected GemPy input: surface points, the number of points per surface, the grid's extent.");
                }

                return Results.Bytes(Surfaces(points, perSurface, extent), "application/octet-stream");
            });
        }

        /// <summary>
        /// The points come as (x, y, z) with z up, grouped by surface in surface order; the extent as x, y and z ranges.
        /// The vertices go back in the client's order (x, up, y), as it places them. The last surface comes first: the
        /// client gives structural feature i the (count - 1 - i)th mesh. A surface without points gets no plane.
        /// </summary>
        private static byte[] Surfaces(float[][] points, int[] perSurface, float[] extent)
        {
            var vertices = new List<float>();
            var cells = new List<int>();
            var ids = new List<float>();
            int start = points.Length;
            for (int surface = perSurface.Length - 1; surface >= 0; surface--)
            {
                start -= perSurface[surface];
                if (perSurface[surface] == 0)
                {
                    continue;
                }

                (double a, double b, double c) = Plane(points.Skip(start).Take(perSurface[surface]).ToArray());
                int first = vertices.Count / 3;
                foreach (float x in new[] { extent[0], extent[1] })
                {
                    foreach (float y in new[] { extent[2], extent[3] })
                    {
                        vertices.AddRange(new[] { x, (float)(a * x + b * y + c), y });
                    }
                }

                cells.AddRange(new[] { first, first + 1, first + 3, first, first + 3, first + 2 });
                ids.AddRange(new float[] { surface, surface });
            }

            var header = new JsonObject
            {
                ["vertex_shape"] = new JsonArray(vertices.Count / 3, 3),
                ["cell_shape"] = new JsonArray(cells.Count / 3, 3),
                ["vertex_attr_shape"] = new JsonArray(vertices.Count / 3, 0),
                ["vertex_attr_names"] = new JsonArray(),
                ["cell_attr_shape"] = new JsonArray(ids.Count, 1),
                ["cell_attr_names"] = new JsonArray("id"),
                ["meta_data"] = new JsonObject()
            };
            using var body = new MemoryStream();
            using (var writer = new BinaryWriter(body, Encoding.UTF8, true))
            {
                vertices.ForEach(writer.Write);
                cells.ForEach(writer.Write);
                ids.ForEach(writer.Write);
            }

            using var answer = new MemoryStream();
            using (var writer = new BinaryWriter(answer))
            {
                byte[] headerBytes = Encoding.UTF8.GetBytes(header.ToJsonString());
                writer.Write(headerBytes.Length);
                writer.Write(headerBytes);
                writer.Write((int)body.Length);
                writer.Write(body.ToArray());
            }

            return answer.ToArray();
        }

        /// <summary>
        /// The plane z = a x + b y + c nearest the points (least squares); the flat plane at their mean height when
        /// they fix no slope (fewer than three, or in a line).
        /// </summary>
        private static (double a, double b, double c) Plane(float[][] points)
        {
            double n = points.Length, sx = 0, sy = 0, sz = 0, sxx = 0, sxy = 0, syy = 0, sxz = 0, syz = 0;
            foreach (float[] p in points)
            {
                sx += p[0];
                sy += p[1];
                sz += p[2];
                sxx += p[0] * p[0];
                sxy += p[0] * p[1];
                syy += p[1] * p[1];
                sxz += p[0] * p[2];
                syz += p[1] * p[2];
            }

            // Centred sums: the slope solves [[xx, xy], [xy, yy]] (a, b) = (xz, yz).
            double xx = sxx - sx * sx / n, xy = sxy - sx * sy / n, yy = syy - sy * sy / n;
            double xz = sxz - sx * sz / n, yz = syz - sy * sz / n;
            double det = xx * yy - xy * xy;
            if (n < 3 || det <= 1e-9 * (xx * yy + 1e-12))
            {
                return (0, 0, sz / n);
            }

            double a = (xz * yy - yz * xy) / det, b = (yz * xx - xz * xy) / det;
            return (a, b, (sz - a * sx - b * sy) / n);
        }
    }
}
