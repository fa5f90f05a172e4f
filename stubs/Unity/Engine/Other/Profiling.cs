// Stand-in for Unity's UnityEngine.Profiling (UnityEngine.CoreModule): profiler markers that record nothing.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
        /// <summary>
        /// All three give the managed heap size, not Unity's memory figures.
        /// </summary>
        public static long GetTotalAllocatedMemoryLong() => System.GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => System.GC.GetTotalMemory(false);
        public static long GetMonoUsedSizeLong() => System.GC.GetTotalMemory(false);
    }
}
