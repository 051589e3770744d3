// Stand-in for Unity's Time: a clock advanced by StandInEngine.RunFrame.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// The scale stays 1 because nothing here sets it, so deltaTime equals unscaledDeltaTime;
        /// Unity lets Time.timeScale change it.
        /// </summary>
        static float scale = 1f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void BeginFrame(float dt)
        {
            if (dt < 0f)
            {
                dt = 0f;
            }
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }

        internal static void ResetClock()
        {
            scale = 1f;
            deltaTime = unscaledDeltaTime = smoothDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
