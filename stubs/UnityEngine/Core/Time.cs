// Stands in for UnityEngine.Time; StubEngine.Step advances it (realtime is the sum of the unscaled steps).
namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime, scaledDelta, levelLoadTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float time { get { return StubEngine.inFixed ? fixedTime : scaledTime; } }
        public static float deltaTime { get { return StubEngine.inFixed ? fixedDeltaTime : scaledDelta; } }
        /// <summary>
        /// Nothing is smoothed here: this is only the current frame's scaled delta, while Unity
        /// averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return scaledDelta; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return scaledTime - levelLoadTime; } }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt;
            scaledDelta = dt * timeScale; scaledTime += scaledDelta;
        }
        internal static void LevelLoaded() { levelLoadTime = scaledTime; }
        internal static void ResetClock()
        {
            scaledTime = scaledDelta = levelLoadTime = 0f; fixedTime = 0f; unscaledTime = unscaledDeltaTime = 0f; frameCount = 0;
            timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
