using System;
using System.Collections.Generic;
using MelveNex.Core.Data.Settings;
using UnityEngine;

namespace MelveNex.Core.Data
{
    /// <summary>
    /// A static class to hold global state for the application.
    /// This is where build environment type settings are accessed.
    /// </summary>
    public static class AppConfig
    {
        private static Platform _platform = Platform.None;

        public static Platform Platform
        {
            get
            {
                if (_platform == Platform.None)
                    Debug.LogError("Getting `AppConfig.Platform` before it is initialized by `MelveNex.Awake`.");
                return _platform;
            }
            set
            {
                _platform = value;
                var operatingSystem = AppOperatingSystem;
                BuildPlatform = (_platform, operatingSystem) switch
                {
                    (Platform.Desktop, AppOperatingSystem.Windows) => BuildPlatform.WindowsStandalone,
                    (Platform.Desktop, AppOperatingSystem.macOS) => BuildPlatform.MacStandalone,
                    (Platform.Desktop, AppOperatingSystem.WebGL) => BuildPlatform.WebGL,
                    (Platform.Mobile, AppOperatingSystem.iOS) => BuildPlatform.iOS,
                    (Platform.Mobile, AppOperatingSystem.Android) => BuildPlatform.AndroidMobile,
                    (Platform.XR, AppOperatingSystem.Android) => BuildPlatform.Quest,
                    _ => BuildPlatform.Unsupported
                };
            }
        }

        public static BuildPlatform BuildPlatform {get; private set; }

        public static readonly AppOperatingSystem AppOperatingSystem;
        public static readonly bool UnityEditor;
        public static readonly bool Oculus;

        public static WelveNixMods AppliedMods => Mods[0];
        public static WelveNixMods InstanceMods => AppliedMods;

        public static List<WelveNixMods> Mods = new()
        {
            WelveNixMods.Undefined
        };

        public static event Action ModsAppliedEvent = () => { };

        public static void InvokeModsAppliedEvent()
        {
            ModsAppliedEvent.Invoke();
        }

        [Obsolete("(jdoe) Use permissions system from ServerSyncingAppState")]
        public static bool GlobalPushToServer = true;

        public static readonly bool KeepSyncWithServer = true;
        public static readonly float ScreenDiagonalInches = 0.0f;

        public static readonly Version AppVersion;

        public static string BuildNumber() => BuildInfo.Instance.number;

        private static readonly Dictionary<Version, Version> AppVersionAliases = new()
        {
            {
                new Version(1, 0, 11), new Version(2024, 1, 0)
            }
        };

        public static Version AliasedAppVersion
        {
            get
            {
                Version trimmedVersion = new Version(AppVersion.Major, AppVersion.Minor, AppVersion.Build);
                Version aliasedVersion = AppVersionAliases.TryGetValue(trimmedVersion, out Version value)
                    ? value
                    : trimmedVersion;
                return new Version(aliasedVersion.Major, aliasedVersion.Minor, aliasedVersion.Build,
                    AppVersion.Revision);
            }
        }

        static AppConfig()
        {
            ScreenDiagonalInches = Mathf.Sqrt(
                Mathf.Pow(Screen.width / Screen.dpi, 2) + Mathf.Pow(Screen.height / Screen.dpi, 2)
            );
            Debug.Log($"ScreenDiagonalInches: {ScreenDiagonalInches}");

            AppVersion = new Version(Application.version + "." + BuildNumber());

#if UNITY_EDITOR
            UnityEditor = true;
#endif

#if OCULUS_RUNTIME
            Oculus = true;
            #if UNITY_ANDROID
                AppOperatingSystem = AppOperatingSystem.Android;
            #elif UNITY_STANDALONE_WIN
                AppOperatingSystem = AppOperatingSystem.Windows;
            #else
                Debug.LogError("Unsupported Oculus platform.");
            #endif
#elif NETFX_CORE
            AppOperatingSystem = AppOperatingSystem.Windows;
#elif UNITY_STANDALONE_OSX
            AppOperatingSystem = AppOperatingSystem.macOS;
#elif UNITY_IOS
            AppOperatingSystem = AppOperatingSystem.iOS;
#elif UNITY_ANDROID
            AppOperatingSystem = AppOperatingSystem.Android;
#elif UNITY_WEBGL
            AppOperatingSystem = AppOperatingSystem.WebGL;
#else
            AppOperatingSystem = AppOperatingSystem.Windows;
#endif
        }
    }
}
