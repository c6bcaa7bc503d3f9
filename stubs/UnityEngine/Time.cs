// Stand-in for the Unity engine (UnityEngine): Time (simulated clock advanced by EngineLoop.Step, 1/60 s a frame). Plain, no rendering.
namespace UnityEngine
{
    public class Time
    {
        internal const float FrameLength = 1f / 60f;
        internal static double timeD, unscaledD, fixedD;

        public static float time => (float)timeD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float deltaTime { get; internal set; } = FrameLength;
        public static float unscaledDeltaTime { get; internal set; } = FrameLength;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        /// <summary>
        /// Every frame adds exactly 1/60 s; Unity instead measures real elapsed time for deltaTime
        /// and realtimeSinceStartup.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameLength;
            deltaTime = FrameLength * timeScale;
            unscaledD += FrameLength;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = unscaledD = fixedD = 0;
            deltaTime = unscaledDeltaTime = FrameLength;
            fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }
}
