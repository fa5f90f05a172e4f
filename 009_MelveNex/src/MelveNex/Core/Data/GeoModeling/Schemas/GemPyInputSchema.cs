/*
 * Builds the JSON request sent to GemPy from live scene data. GemPyInputSchema groups the
 * interpolation input, data descriptor and options under snake_case keys.
 * UnityTransformsToSerializableObject must run before serializing: it sorts the point lists,
 * flattens them into float arrays and reads the grid extent from the model's box. Point positions
 * swap y and z, and the grid extent uses the same x, z, y axis order.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent.GeoModelling;
using Newtonsoft.Json;
using Plugins.ElvaRix.Core.GemPyData;
using UnityEngine;

namespace MelveNex.Core.Data.GeoModeling.Schemas
{
    public class GemPyInputSchema
    {
        [JsonProperty("interpolation_input")]
        public InterpolatorInputSchema InterpolatorInputSchema;
        
        [JsonProperty("input_data_descriptor")]
        public InputDataDescriptorSchema InputDataDescriptorSchema;
        
        [JsonProperty("interpolation_options")]
        public InterpolationOptions InterpolationOptionsSchema;

        /// <summary>
        /// Sorting comes before the refresh calls so the flattened arrays follow InputPoint's
        /// ordering; refreshing first would write the unsorted order.
        /// </summary>
        public void UnityTransformsToSerializableObject()
        {
            InterpolatorInputSchema.SurfacePointsSchema.SurfacePoints.Sort();
            InterpolatorInputSchema.OrientationPointSchema.Orientations.Sort();
            InterpolatorInputSchema.SurfacePointsSchema.RefreshSurfacePoints();
            InterpolatorInputSchema.OrientationPointSchema.RefreshOrientations();
            InterpolatorInputSchema.GridSchema.RefreshGrid();
            InputDataDescriptorSchema.RefreshInputDataDescriptors();
        }
    }

    /// <summary>
    /// Opt-in serialization keeps the cached box and linked model out of the JSON, so only extent
    /// and octree_levels are written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GridSchema
    {
        MelveNex.Core.Data.MelveNexContent.Space.SpaceBox _box;
        [JsonProperty("extent")] public float[] Extent;
        [JsonProperty("octree_levels")] public int OctreeLevels = 2;
        
        private readonly MelveNexGeoModel _linkedGeoModel;
        private GameObject GameObject => _linkedGeoModel.BoxGameObject;

        public GridSchema(MelveNexGeoModel geoModel)
        {
            _linkedGeoModel = geoModel;
        }

        /// <summary>
        /// The box is looked up once from the SpaceHelperComponent on the model's box object and
        /// then cached, so that object must carry the component on the first call. Each corner's
        /// local position is scaled by the space's box scale and written as xmin, xmax, zmin, zmax,
        /// ymin, ymax. For example, min (1,2,3), max (5,6,7) and scale (2,2,2) give
        /// [2,10,6,14,4,12].
        /// </summary>
        public void RefreshGrid()
        {
            if (_box is null)
            {
                _box = GameObject.GetComponent<MelveNex.Core.Data.MelveNexContent.Space.SpaceHelperComponent>().box;
            }

            Vector3 scale = _linkedGeoModel.Space.BoxScale;
            Vector3 bottomLeftFrontVector = Vector3.Scale(_box.minPoint.transform.localPosition, scale);
            Vector3 topRightBackVector = Vector3.Scale(_box.maxPoint.transform.localPosition, scale);

            Extent = new[]
            {
                bottomLeftFrontVector.x, 
                topRightBackVector.x, 
                bottomLeftFrontVector.z, 
                topRightBackVector.z, 
                bottomLeftFrontVector.y,
                topRightBackVector.y
            };
        }
    }

    public class InterpolatorInputSchema
    {
        [JsonProperty("grid")] public GridSchema GridSchema;
        [JsonProperty("surface_points")] public SurfacePointsSchema SurfacePointsSchema = new SurfacePointsSchema();
        [JsonProperty("orientations")] public OrientationPointSchema OrientationPointSchema = new OrientationPointSchema();
    }

    /// <summary>
    /// Orientations is the working list that callers fill; the dip arrays are its JSON form and are
    /// current only after RefreshOrientations.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OrientationPointSchema
    {
        // Repo, but shaping the structure to GemPy
        internal readonly List<InputPoint> Orientations = new List<InputPoint>();
        [JsonProperty("dip_positions")] public float[][] DipPositions;
        [JsonProperty("dip_gradients")] public float[][] DipGradients;

        /// <summary>
        /// Positions are written with y and z swapped, while gradients are passed false and keep x,
        /// y, z order.
        /// </summary>
        internal void RefreshOrientations()
        {
            DipPositions = GrabCoords(Orientations);
            DipGradients = GrabGrad(Orientations, false);
        }

        /// <summary>
        /// Copies each gradient vector into a three-element row, one row per orientation in list
        /// order; an empty list gives an empty array.
        /// </summary>
        private static float[][] GrabGrad(List<InputPoint> allOrientations, bool swapYZ = true)
        {
            var grad = new float[allOrientations.Count][];

            for (var i = 0; i < allOrientations.Count; i++)
            {
                InputPoint op = allOrientations[i];
                Vector3 pos = op.GradientVector;
                grad[i] = swapYZ
                    ? new[] { pos.x, pos.z, pos.y }
                    : new[] { pos.x, pos.y, pos.z };
            }

            return grad;
        }
        
        private static float[][] GrabCoords(List<InputPoint> allInputPoints, bool swapYZ = true)
        {
            var coords = new float[allInputPoints.Count][];

            for (var i = 0; i < allInputPoints.Count; i++)
            {
                var ip = allInputPoints[i];
                var pos = ip.Position;
                coords[i] = swapYZ
                    ? new[] { pos.x, pos.z, pos.y }
                    : new[] { pos.x, pos.y, pos.z };
            }

            return coords;
        }
    }

    /// <summary>
    /// Follows the same pattern as orientations: SurfacePoints is the working list, and sp_coords
    /// is rebuilt from it on each refresh.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SurfacePointsSchema
    {
        // Repo, but shaping the structure to GemPy
        internal readonly List<InputPoint> SurfacePoints = new List<InputPoint>();
        [JsonProperty("sp_coords")] public float[][] SurfacePointsCoords;

        internal void RefreshSurfacePoints()
        {
            SurfacePointsCoords = GrabCoords(SurfacePoints);
        }

        /// <summary>
        /// By default each position becomes [x, z, y], so (1, 2, 3) is written as [1, 3, 2].
        /// </summary>
        private static float[][] GrabCoords(List<InputPoint> allInputPoints, bool swapYZ = true)
        {
            var coords = new float[allInputPoints.Count][];

            for (var i = 0; i < allInputPoints.Count; i++)
            {
                var ip = allInputPoints[i];
                var pos = ip.Position;
                coords[i] = swapYZ
                    ? new[] { pos.x, pos.z, pos.y }
                    : new[] { pos.x, pos.y, pos.z };
            }

            return coords;
        }
    }
}
