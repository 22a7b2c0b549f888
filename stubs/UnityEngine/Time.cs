// Stand-in for Unity's Time (the Unity engine is not here): frame and fixed-step clocks advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        static float s_time, s_deltaTime, s_unscaledTime, s_unscaledDeltaTime, s_fixedTime;
        static float s_timeScale = 1f, s_fixedDeltaTime = 0.02f;
        static int s_frameCount;
        static bool s_inFixed;

        /// <summary>Scaled time at the start of this frame (the fixed step's time inside FixedUpdate).</summary>
        public static float time => s_inFixed ? s_fixedTime : s_time;

        /// <summary>This frame's scaled length (Time.fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime => s_inFixed ? s_fixedDeltaTime : s_deltaTime;

        public static float unscaledTime => s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        /// <summary>
        /// Holds still within a frame, moving only in EndFrame, unlike Unity, which reads the real
        /// clock on each call.
        /// </summary>
        public static float realtimeSinceStartup => s_unscaledTime;
        public static int frameCount => s_frameCount;

        public static float fixedDeltaTime
        {
            get => s_fixedDeltaTime;
            set => s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f;
        }

        public static float timeScale
        {
            get => s_timeScale;
            set
            {
                if (value < 0f || value > 100f) Debug.LogError("Time.timeScale is out of range. The value cannot be less than 0.0 or greater than 100.0.");
                else s_timeScale = value;
            }
        }

        internal static void BeginFrame(float seconds)
        {
            s_unscaledDeltaTime = seconds;
            // Not capped here, unlike Unity, which limits deltaTime by Time.maximumDeltaTime.
            s_deltaTime = seconds * s_timeScale;
        }

        internal static void EndFrame()
        {
            s_time += s_deltaTime;
            s_unscaledTime += s_unscaledDeltaTime;
            s_frameCount++;
        }

        internal static void BeginFixed()
        {
            s_fixedTime += s_fixedDeltaTime;
            s_inFixed = true;
        }

        internal static void EndFixed() => s_inFixed = false;

        internal static void Reset()
        {
            s_time = s_deltaTime = s_unscaledTime = s_unscaledDeltaTime = s_fixedTime = 0f;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
            s_frameCount = 0;
            s_inFixed = false;
        }
    }
}
