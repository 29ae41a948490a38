// Stand-in for the Unity engine's clock (UnityEngine.Time): time stands still until the engine
// stand-in's frame loop advances it by a fixed step, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        static float _timeScale = 1f;

        /// <summary>Game time in seconds, advanced each frame by the step times timeScale.</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Unscaled time as well: the clock is the frame loop's, not the wall's.</summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * _timeScale;
            time += deltaTime;
        }
    }
}
