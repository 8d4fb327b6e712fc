// Stand-in for Unity's Time: a fixed step per frame; Time.time advances by it, frame by frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f;
        private static float s_Time;
        private static float s_UnscaledTime;
        private static float s_LevelLoadTime;
        private static int s_FrameCount;
        private static Stopwatch s_Realtime = Stopwatch.StartNew();
        internal static bool s_InFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = Step;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float time => s_Time;
        public static double timeAsDouble => s_Time;
        public static float unscaledTime => s_UnscaledTime;
        public static float fixedTime => s_Time;
        public static float deltaTime => s_InFixed ? fixedDeltaTime * timeScale : Step * timeScale;
        public static float unscaledDeltaTime => Step;
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount => s_FrameCount;
        public static float realtimeSinceStartup => (float)s_Realtime.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => s_Realtime.Elapsed.TotalSeconds;
        public static float timeSinceLevelLoad => s_Time - s_LevelLoadTime;

        internal static void Advance()
        {
            s_FrameCount++;
            s_Time += Step * timeScale;
            s_UnscaledTime += Step;
        }

        internal static void LevelLoaded() => s_LevelLoadTime = s_Time;

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = Step;
            s_Realtime = Stopwatch.StartNew();
        }
    }
}
