// Stand-in for Unity's UnityEngine.Screen (UnityEngine.CoreModule): a fixed-size screen the Player may resize.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// Always the full screen here; on devices with notches Unity reports a smaller area.
        /// </summary>
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static UnityEngine.Rendering.RenderPipelineAsset renderPipeline { get; set; }
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is drawn: the capture is a blank screen-sized picture.</summary>
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);

        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);

        /// <summary>
        /// superSize is ignored and the file is written at once; Unity multiplies the size by
        /// superSize and saves at frame end.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            string path = System.IO.Path.IsPathRooted(filename) ? filename : System.IO.Path.Combine(Application.persistentDataPath, filename);
            System.IO.File.WriteAllBytes(path, CaptureScreenshotAsTexture().EncodeToPNG());
        }
    }
}
