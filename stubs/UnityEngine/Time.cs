// Stand-in for the Unity engine: Time, advanced by the loop's own fixed frame time.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime, unscaledDelta, scaledDelta;
        internal static bool inFixedStep;
        internal static float fixedTime, levelLoadTime;

        public static float time { get { return inFixedStep ? fixedTime : scaledTime; } internal set { scaledTime = value; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } internal set { scaledDelta = value; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } internal set { unscaledDelta = value; } }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Here this equals the frame-based unscaled time, while Unity reads the real clock, which
        /// moves even within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return scaledTime - levelLoadTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static int captureFramerate { get; set; }
    }
}
