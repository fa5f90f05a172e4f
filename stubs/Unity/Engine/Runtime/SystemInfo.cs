// Stand-in for Unity's UnityEngine.SystemInfo (UnityEngine.CoreModule): facts about the machine.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// Set here to a fresh random value on each run, and it can be overwritten; Unity's is
        /// read-only and stays the same on a given device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = Guid.NewGuid().ToString("N");
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "StandIn";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "None";
        public static int maxTextureSize => 16384;
        public static bool supportsComputeShaders => false;
        public static bool supports3DTextures => true;
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }
}
