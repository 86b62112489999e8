// Part of the stand-in for the Unity engine.
namespace UnityEngine
{
    // Advanced by a fixed step each frame (Host.Step), so runs are repeatable.
    public static class Time
    {
        static float scale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        static Time() { Reset(); }

        internal static void Reset()
        {
            scale = 1f;
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            smoothDeltaTime = fixedTime = fixedUnscaledTime = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }

        /// <summary>
        /// fixedTime and fixedUnscaledTime are never advanced here; Unity moves them on with each
        /// fixed step.
        /// </summary>
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            unscaledTime += step;
            // This is the sum of steps, not wall-clock time as in Unity.
            realtimeSinceStartup += step;
            time += deltaTime;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
        }
    }
}
