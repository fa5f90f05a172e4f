// Stand-in for Unity's UnityEngine.LocationService, LocationInfo, LocationServiceStatus and Compass
// (UnityEngine.InputLegacyModule): the device's location and heading. This host has no location
// device, so the service is not enabled by the user and starting it fails; no fix ever arrives.
namespace UnityEngine
{
    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float altitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public float verticalAccuracy { get; internal set; }
        public double timestamp { get; internal set; }
    }

    public class LocationService
    {
        public bool isEnabledByUser => false;
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get; internal set; }

        public void Start() => status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
        public void Stop() => status = LocationServiceStatus.Stopped;
    }

    public class Compass
    {
        public bool enabled { get; set; }
        public float trueHeading { get; internal set; }
    }
}
