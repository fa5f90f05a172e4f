// Stand-in for Unity's UnityEngine.Device (UnityEngine.CoreModule): the device-simulator-aware views of Screen,
// Application and SystemInfo, handing on to the plain ones.
namespace UnityEngine.Device
{
    /// <summary>
    /// Always reads the plain Screen, also in the Editor. There, Unity's version reports the Device
    /// Simulator's screen while the simulator is active.
    /// </summary>
    public static class Screen
    {
        public static int width => UnityEngine.Screen.width;
        public static int height => UnityEngine.Screen.height;
        public static float dpi => UnityEngine.Screen.dpi;
        public static Rect safeArea => UnityEngine.Screen.safeArea;
        public static bool fullScreen { get => UnityEngine.Screen.fullScreen; set => UnityEngine.Screen.fullScreen = value; }
        public static int sleepTimeout { get => UnityEngine.Screen.sleepTimeout; set => UnityEngine.Screen.sleepTimeout = value; }
        public static ScreenOrientation orientation { get => UnityEngine.Screen.orientation; set => UnityEngine.Screen.orientation = value; }
        public static Resolution currentResolution => UnityEngine.Screen.currentResolution;
        public static void SetResolution(int width, int height, bool fullscreen) => UnityEngine.Screen.SetResolution(width, height, fullscreen);
    }

    public static class Application
    {
        public static string persistentDataPath => UnityEngine.Application.persistentDataPath;
        public static RuntimePlatform platform => UnityEngine.Application.platform;
        public static bool isEditor => UnityEngine.Application.isEditor;
        public static bool isMobilePlatform => UnityEngine.Application.isMobilePlatform;
        public static string version => UnityEngine.Application.version;
        public static void OpenURL(string url) => UnityEngine.Application.OpenURL(url);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => UnityEngine.SystemInfo.deviceUniqueIdentifier;
        public static string deviceModel => UnityEngine.SystemInfo.deviceModel;
        public static string deviceName => UnityEngine.SystemInfo.deviceName;
        public static DeviceType deviceType => UnityEngine.SystemInfo.deviceType;
        public static string operatingSystem => UnityEngine.SystemInfo.operatingSystem;
    }
}
