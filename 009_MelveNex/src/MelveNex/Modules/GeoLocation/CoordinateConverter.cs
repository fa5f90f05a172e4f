/*
 * Parses a source and a target coordinate system from WKT text with ProjNet and builds a single
 * transformation between them in the constructor, exposed as the readonly Transformation field.
 */
using System;
using MelveNex.Core.Data;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;

namespace MelveNex.Modules.GeoLocation
{
    public class CoordinateConverter
    {
        private string _targetWktString;

        public readonly ICoordinateTransformation Transformation;

        /// <summary>
        /// The 'as' cast returns null, rather than throwing, when the parsed object is not a
        /// CoordinateSystem.
        /// </summary>
        private static CoordinateSystem CoordinateSystem(string wktString) =>
            CoordinateSystemWktReader.Parse(wktString) as CoordinateSystem;

        /// <summary>
        /// Reads meters per linear unit only when the target is a projected system. Any other
        /// target throws NotImplementedException on access. A target in international feet, for
        /// example, would give 0.3048.
        /// </summary>
        public double ProjectedMetersPerUnit =>
            Transformation.TargetCS is ProjectedCoordinateSystem projectedCoordinateSystem
                ? projectedCoordinateSystem.LinearUnit.MetersPerUnit
                : throw new NotImplementedException(
                    "target is not a projected coordinate system (or something else went wrong...)");

        public CoordinateConverter(string wktSource, string wktTarget)
        {
            var geographicCoordinateSystem = CoordinateSystem(wktSource);
            var projectedCoordinateSystem = CoordinateSystem(wktTarget);
            _targetWktString = wktTarget;
            var projectionFactory = new CoordinateTransformationFactory();
            Transformation = projectionFactory.CreateFromCoordinateSystems(
                geographicCoordinateSystem,
                // ReSharper disable once PossibleNullReferenceException
                projectedCoordinateSystem
            );
        }
    }
}
