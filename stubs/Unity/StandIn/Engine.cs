// The stand-in's own control surface (not Unity API): runs the player loop, loads the first scene,
// builds scene objects and prefabs the way a scene load would, and resets everything between tests.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    public static class Engine
    {
        private static volatile bool quitRequested;

        /// <summary>Delta time of one frame in the stepping methods.</summary>
        public static float FrameTime { get; } = 1f / 60f;

        /// <summary>Other stand-in modules (input, tweens, localization) forget their state here.</summary>
        public static event Action Resetting;

        internal static void RequestQuit() => quitRequested = true;

        /// <summary>Runs one frame.</summary>
        public static void Step() => Loop.Step(FrameTime);

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Loop.Step(FrameTime);
                PaceIo();
            }
        }

        /// <summary>Runs frames until the given scaled or unscaled seconds have passed.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end)
            {
                Loop.Step(FrameTime);
                PaceIo();
            }
        }

        /// <summary>Runs frames until the condition holds or timeout seconds of frame time have passed.</summary>
        public static bool RunUntil(Func<bool> condition, float timeout = 10f)
        {
            float end = Time.unscaledTime + timeout;
            while (!condition())
            {
                if (Time.unscaledTime >= end)
                {
                    return false;
                }
                Loop.Step(FrameTime);
                PaceIo();
            }
            return true;
        }

        /// <summary>Runs frames at wall-clock pace until the condition holds or timeout real seconds have passed
        /// (for what arrives on other threads, such as device frames).</summary>
        public static bool RunUntilRealTime(Func<bool> condition, float timeout = 10f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = clock.Elapsed;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= timeout)
                {
                    return false;
                }
                Thread.Sleep(10);
                TimeSpan now = clock.Elapsed;
                Loop.Step((float)(now - last).TotalSeconds);
                last = now;
            }
            return true;
        }

        /// <summary>Runs the player loop at about 60 frames a second until cancelled or Application.Quit.</summary>
        public static void Run(CancellationToken cancel)
        {
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan last = clock.Elapsed;
            while (!cancel.IsCancellationRequested && !quitRequested)
            {
                TimeSpan now = clock.Elapsed;
                Loop.Step((float)(now - last).TotalSeconds);
                last = now;
                TimeSpan spent = clock.Elapsed - now;
                int wait = 16 - (int)spent.TotalMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>While web requests are in flight, frames give their threads time to answer.</summary>
        private static void PaceIo()
        {
            if (Loop.PendingIo > 0)
            {
                Thread.Sleep(1);
            }
        }

        /// <summary>Loads a registered scene at once, as the player does with its first scene.</summary>
        public static Scene LoadScene(string name) => new Scene(SceneRegistry.Load(name, LoadSceneMode.Single));

        /// <summary>Objects made inside get their Awake and OnEnable when the action returns, after their fields
        /// have been set, as objects of a loaded scene do.</summary>
        public static void Build(Action build)
        {
            Loop.BeginDeferred();
            try
            {
                build();
            }
            finally
            {
                Loop.EndDeferred();
            }
        }

        /// <summary>Makes a prefab: an object outside every scene that gets no messages; Instantiate clones it into the scene.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            GameObject prefab = null;
            Build(() =>
            {
                prefab = new GameObject(name);
                prefab.isAsset = true;
                prefab.sceneData = null;
                build?.Invoke(prefab);
            });
            return prefab;
        }

        /// <summary>Destroys every object and forgets every scene, time, coroutine, log and setting change.</summary>
        public static void Reset()
        {
            Loop.Reset();
            SceneRegistry.Reset();
            SceneManager.ClearEvents();
            Time.Reset();
            PlayerPrefs.Forget();
            Logs.Clear();
            quitRequested = false;
            Resetting?.Invoke();
        }
    }
}
