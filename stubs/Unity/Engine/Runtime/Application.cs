// Stand-in for Unity's UnityEngine.Application (UnityEngine.CoreModule): app facts, data folder, URLs.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_PersistentDataPath;

        /// <summary>Writable data folder; the Player sets it (default: a MelveNex folder under the temp path).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                    PersistentDataPathOverride = Path.Combine(Path.GetTempPath(), "MelveNex");
                return s_PersistentDataPath;
            }
        }

        /// <summary>Stand-in only: sets persistentDataPath (the folder is created).</summary>
        public static string PersistentDataPathOverride
        {
            get => s_PersistentDataPath;
            set
            {
                s_PersistentDataPath = value;
                if (value != null) Directory.CreateDirectory(value);
            }
        }

        public static string temporaryCachePath => Path.Combine(persistentDataPath, "Cache");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string version { get; set; } = "0.0.0";
        public static string productName { get; set; } = "MelveNex";
        public static string companyName { get; set; } = "MelveNex";
        public static string identifier { get; set; } = "com.melvenex.app";
        /// <summary>
        /// Fixed here; Unity returns the running engine's version.
        /// </summary>
        public static string unityVersion => "2022.3.0f1";
        public static string absoluteURL { get; set; } = string.Empty;
        public static bool isEditor { get; set; }
        /// <summary>
        /// Always true here; in the Unity Editor it is false outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isMobilePlatform { get; set; }
        public static bool isFocused { get; set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always English here; Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action<string> deepLinkActivated;

        /// <summary>Stand-in only: the URL the app was opened with, as deep links deliver it.</summary>
        public static void ActivateDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }

        /// <summary>Stand-in only: set by OpenURL so tests can see it.</summary>
        public static string LastOpenedURL { get; private set; }

        /// <summary>
        /// Only records and prints the URL; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit() => Quit(0);

        /// <summary>
        /// The process keeps running, with only a console line and the quitting event, whereas a
        /// Unity Player exits.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Console.WriteLine("Application.Quit(" + exitCode + ")");
            RaiseQuitting();
        }

        internal static void RaiseQuitting() => quitting?.Invoke();

        public static void SetFocus(bool focused)
        {
            isFocused = focused;
            focusChanged?.Invoke(focused);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        VisionOS = 49
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        English = 10,
        Unknown = 42
    }
}
