using MelveNex.Core.Data.GeoReferencing;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.MelveNexContent.Probes;
using MelveNex.Modules.GeoLocation;
using ProjNet.CoordinateSystems;
using UnityEngine;

namespace MelveNex.API.App.Routines
{
    /// <summary>
    /// Places a GPS probe at the device's location, converted into its space's coordinate system.
    /// </summary>
    public static class GPSLocationToProbe
    {
        /// <summary>
        /// Converts the device location into the space's projected coordinates, keeps it as the
        /// probe's latest converted location, moves the GPS marker there and sizes the accuracy
        /// ring. Without a location or a usable space coordinate system the probe is marked as not
        /// locating and left where it is.
        /// </summary>
        public static void UpdateProbeWithDeviceLocation(ProbeGps probeGps)
        {
            Location location = LocationService.GetLocation();
            MelveNexSpace space = probeGps.Probe?.Space;

            if (probeGps.CoordinateConverter == null && space != null)
            {
                string targetWkt = ProjectedWkt(space.CoordinateSystem);
                if (targetWkt != null)
                    probeGps.CoordinateConverter = new CoordinateConverter(LocationService.WktString, targetWkt);
            }

            probeGps.IsActiveAndLocating = location != null && probeGps.CoordinateConverter != null;
            if (!probeGps.IsActiveAndLocating)
                return;

            double[] projected = probeGps.CoordinateConverter.Transformation.MathTransform
                .Transform(new[] { location.Longitude, location.Latitude });

            probeGps.LatestConvertedLocation = new Location
            {
                Longitude = projected[0],
                Latitude = projected[1],
                Altitude = location.Altitude,
                Bearing = location.Bearing,
                HorizontalAccuracy = location.HorizontalAccuracy,
                VerticalAccuracy = location.VerticalAccuracy
            };

            // Easting, elevation and northing map to Unity's x, y and z.
            var geoLocatedPosition = new Vector3((float)projected[0], (float)location.Altitude, (float)projected[1]);
            if (probeGps.GPSPrefab != null)
            {
                probeGps.GPSPrefab.transform.localPosition = space.ScalingParam.ScaleAndShift(geoLocatedPosition);
                probeGps.GPSPrefab.transform.localRotation = Quaternion.Euler(0f, (float)location.Bearing, 0f);
            }

            if (probeGps.AccuracyTorus != null)
                probeGps.AccuracyTorus.Radius = (float)(location.HorizontalAccuracy * probeGps.ModelMeter);
        }

        /// <summary>
        /// The WKT of the space's projected system, or null when it is not set or not one that can
        /// be built here (UTM and Web Mercator can).
        /// </summary>
        private static string ProjectedWkt(CoordinateReferenceSystem crs)
        {
            if (crs == null || !crs.IsValid)
                return null;

            return crs.projection switch
            {
                CoordinateReferenceSystem.Projection.UTM =>
                    ProjectedCoordinateSystem.WGS84_UTM(crs.Zone, crs.Hemisphere == 'N').WKT,
                CoordinateReferenceSystem.Projection.WebMercator => ProjectedCoordinateSystem.WebMercator.WKT,
                _ => null
            };
        }
    }
}
