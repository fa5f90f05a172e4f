namespace MelveNex.Core.Data.GeoReferencing
{
    /// <summary>
    /// A position reported by the device's location service: degrees, metres above the ellipsoid,
    /// the heading in degrees from north and the accuracies in metres.
    /// </summary>
    public class Location
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Bearing;
        public double HorizontalAccuracy;
        public double VerticalAccuracy;
    }
}
