// Stand-in of UnityEngine.Time (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Frame time of the stand-in's player loop: scaled time advances by the frame's delta times timeScale,
    /// unscaled time by the frame's delta alone.
    /// </summary>
    public static class Time
    {
        private static float scale = 1f;
        private static float frameDelta;
        private static float fixedAccumulator;
        private static bool inFixedStep;

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * scale;

        public static float unscaledDeltaTime => frameDelta;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        internal static void BeginFrame(float delta)
        {
            frameDelta = Math.Max(0f, delta);
            unscaledTime += frameDelta;
            time += frameDelta * scale;
            fixedAccumulator += frameDelta * scale;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedAccumulator + 1e-6f < fixedDeltaTime)
            {
                return false;
            }
            fixedAccumulator -= fixedDeltaTime;
            inFixedStep = true;
            return true;
        }

        internal static void EndFixedSteps() => inFixedStep = false;

        internal static void Reset()
        {
            scale = 1f;
            frameDelta = 0f;
            fixedAccumulator = 0f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
            time = 0f;
            unscaledTime = 0f;
        }
    }
}
