// Stand-in for UnityEngine.Time on the simulated clock that EngineLoop advances.
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, where realtimeSinceStartup is wall-clock time and smoothDeltaTime is
        /// smoothed, here the first is the simulated unscaled clock and the second the raw
        /// deltaTime.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * _timeScale;
            time += deltaTime;
        }

        internal static void ResetClock()
        {
            time = 0f; deltaTime = 0f; unscaledTime = 0f; unscaledDeltaTime = 0f; frameCount = 0; _timeScale = 1f;
        }
    }
}
