// Stand-in for Unity's Time: a fixed step per frame; Time.time advances by it, frame by frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f;
        private static float s_Time;
        private static int s_FrameCount;
        internal static bool s_InFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = Step;
        public static float time => s_Time;
        /// <summary>
        /// Inside fixed steps this gives fixedDeltaTime times timeScale, while Unity's deltaTime
        /// there is fixedDeltaTime itself, unscaled.
        /// </summary>
        public static float deltaTime => s_InFixed ? fixedDeltaTime * timeScale : Step * timeScale;
        public static int frameCount => s_FrameCount;

        internal static void Advance()
        {
            s_FrameCount++;
            s_Time += Step * timeScale;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = Step;
        }
    }
}
