// Stand-in for Unity's UnityEngine.Time (UnityEngine.CoreModule): frame time, advanced by StandIn.PlayerLoop.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Returns deltaTime unsmoothed, while Unity averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Same as time here; Unity resets it when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static float realtimeSinceStartup => StandIn.PlayerLoop.RealtimeSinceStartup;
        public static double timeAsDouble => time;
        public static double realtimeSinceStartupAsDouble => realtimeSinceStartup;

        internal static void Advance(float unscaled)
        {
            if (unscaled > maximumDeltaTime) unscaled = maximumDeltaTime;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            deltaTime = unscaled * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}
