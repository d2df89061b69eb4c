// Stand-in for UnityEngine's Time: frame time advanced by EngineHost.Step; realtimeSinceStartup is real elapsed time.
// frameCount goes up as a frame ends, so what a host does between frames belongs to the next one.
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Time
    {
        static readonly Stopwatch sinceStartup = Stopwatch.StartNew();
        static float scale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)sinceStartup.Elapsed.TotalSeconds; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float unscaled)
        {
            deltaTime = unscaled * scale;
            time += deltaTime;
        }

        internal static void EndFrame() { frameCount++; }

        internal static void ResetClock()
        {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
