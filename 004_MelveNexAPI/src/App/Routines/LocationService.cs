using MelveNex.Core.Data.GeoReferencing;
using ProjNet.CoordinateSystems;
using UnityEngine;

namespace MelveNex.API.App.Routines
{
    /// <summary>
    /// The device's location, read from Unity's location service and compass. Locations are
    /// WGS84 latitude and longitude in degrees.
    /// </summary>
    public static class LocationService
    {
        /// <summary>
        /// The coordinate system of the locations given here: geographic WGS84.
        /// </summary>
        public static string WktString => GeographicCoordinateSystem.WGS84.WKT;

        /// <summary>
        /// Starts the device's location service and compass. When the user has not allowed
        /// location, this is logged and no location is ever given.
        /// </summary>
        public static void Setup()
        {
            if (!Input.location.isEnabledByUser)
            {
                Debug.LogWarning("Location is not enabled on this device.");
                return;
            }

            Input.compass.enabled = true;
            Input.location.Start();
        }

        /// <summary>
        /// The latest location while the service runs; null otherwise.
        /// </summary>
        public static Location GetLocation()
        {
            if (Input.location.status != LocationServiceStatus.Running)
                return null;

            LocationInfo data = Input.location.lastData;
            return new Location
            {
                Latitude = data.latitude,
                Longitude = data.longitude,
                Altitude = data.altitude,
                Bearing = Input.compass.trueHeading,
                HorizontalAccuracy = data.horizontalAccuracy,
                VerticalAccuracy = data.verticalAccuracy
            };
        }
    }
}
