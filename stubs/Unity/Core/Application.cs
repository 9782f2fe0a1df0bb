// Stand-in of UnityEngine.Application and UnityEngine.Screen (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>The player's version; the stand-in reads it from UnityStandIn.Settings.</summary>
        public static string version => UnityStandIn.Settings.Version;

        public static string streamingAssetsPath => UnityStandIn.Settings.StreamingAssetsPath;

        public static string persistentDataPath
        {
            get
            {
                string path = UnityStandIn.Settings.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static event Action quitting;

        public static void Quit()
        {
            Loop.Quit();
            quitting?.Invoke();
            UnityStandIn.Engine.RequestQuit();
        }

        public static void OpenURL(string url) => Debug.Log($"Application.OpenURL: {url}");
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;

        public static int height { get; internal set; } = 1080;

        public static bool fullScreen { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }
}
