// Stand-in of UnityEngine.Application and UnityEngine.Screen (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Always true in this stub; Unity returns false in edit mode.
        /// </summary>
        public static bool isPlaying => true;

        /// <summary>The player's bundle version.</summary>
        public static string version => "1.0.0";

        /// <summary>The StreamingAssets folder beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                string path = UnityStandIn.Settings.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Loop.Quit();
            UnityStandIn.Engine.RequestQuit();
        }

        /// <summary>
        /// Only logs the address, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"Application.OpenURL: {url}");
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }

    public static class Screen
    {
        public static int width { get; } = 1920;

        public static int height { get; } = 1080;

        public static bool fullScreen { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }
}
