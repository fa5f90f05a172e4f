using System.Linq;
using System.Threading.Tasks;
using ElvaRix.Modules.REST_API;
using MelveNex.API.Content.Allocation;
using MelveNex.Core.Data.GeoModeling.Schemas;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Modules.TexturedMesh;
using Newtonsoft.Json;
using Plugins.ElvaRix.Core.GemPyData;
using Xunit;

namespace MelveNex.Tests.Scene
{
    /// <summary>
    /// Job 42's computing step: the geomodel's GemPy input, posted to the compute address the servers' state file gives,
    /// comes back as the surfaces GeoModelingAPI spawns, one per surface with points, the last surface first.
    /// </summary>
    public class GeomodelComputeTests
    {
        [Fact]
        public void TheComputeAddressAnswersASurfaceThroughEachSurfacesPoints()
        {
            Assert.True(StandInServers.Running);
            var input = new InterpolatorInputSchema { GridSchema = new GridSchema(null) { Extent = new[] { 0f, 10, 0, 10, 0, 10 } } };
            // (x, y, z) with z up: surface 0 rises along x (z = x / 2 + 2), surface 1 is one point at height 5.
            input.SurfacePointsSchema.SurfacePointsCoords = new[] { new[] { 0f, 0, 2 }, new[] { 10f, 0, 7 }, new[] { 0f, 10, 2 }, new[] { 5f, 5, 5 } };
            var schema = new GemPyInputSchema
            {
                InterpolatorInputSchema = input,
                InputDataDescriptorSchema = new InputDataDescriptorSchema(input) { NumberOfPointsPerSurface = new[] { 3, 1 } },
                InterpolationOptionsSchema = new InterpolationOptions()
            };

            byte[] answer = Task.Run(() => RestClient.GetBytes(GeoModelingAPI.ComputeUrl, JsonConvert.SerializeObject(schema))).Result;
            var (surface, _) = RestClient.ParseMultipleWelveNixObjects(answer);
            var meshes = TexturedMeshInterface.WelveNixToMelveNexStaticMesh(new WelveNixTexturedSurface(surface, "mesh", null));

            Assert.Equal(2, meshes.Count);
            Assert.All(meshes[0].UnityMesh.vertices, v => Assert.Equal(5, v.y, 3));
            Assert.All(meshes[1].UnityMesh.vertices, v => Assert.Equal(v.x / 2 + 2, v.y, 3));
        }
    }
}
