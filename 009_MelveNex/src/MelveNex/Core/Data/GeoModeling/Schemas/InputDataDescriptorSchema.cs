using System.Linq;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.GeoModeling.Schemas
{
    /// <summary>
    /// Tells GemPy how the input points are grouped: how many surface points and orientations
    /// each surface has, in surface id order (the points are sorted by surface id first).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class InputDataDescriptorSchema
    {
        private readonly InterpolatorInputSchema _interpolatorInputSchema;

        [JsonProperty("number_of_points_per_surface")] public int[] NumberOfPointsPerSurface = new int[0];
        [JsonProperty("number_of_orientations_per_surface")] public int[] NumberOfOrientationsPerSurface = new int[0];

        public InputDataDescriptorSchema(InterpolatorInputSchema interpolatorInputSchema)
        {
            _interpolatorInputSchema = interpolatorInputSchema;
        }

        /// <summary>
        /// Counts the points per surface id, from 0 to the highest id used; e.g. surface ids
        /// 0, 0, 2 give [2, 0, 1].
        /// </summary>
        public void RefreshInputDataDescriptors()
        {
            var surfacePoints = _interpolatorInputSchema.SurfacePointsSchema.SurfacePoints;
            var orientations = _interpolatorInputSchema.OrientationPointSchema.Orientations;
            var surfaceCount = surfacePoints.Select(point => point.SurfaceId + 1)
                .Concat(orientations.Select(point => point.SurfaceId + 1))
                .DefaultIfEmpty(0).Max();

            NumberOfPointsPerSurface = Enumerable.Range(0, surfaceCount)
                .Select(id => surfacePoints.Count(point => point.SurfaceId == id)).ToArray();
            NumberOfOrientationsPerSurface = Enumerable.Range(0, surfaceCount)
                .Select(id => orientations.Count(point => point.SurfaceId == id)).ToArray();
        }
    }
}
