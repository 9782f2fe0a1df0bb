// The stand-in's own control surface (not Unity API): the player's settings that a build would carry.
using System;
using System.IO;

namespace UnityStandIn
{
    public static class Settings
    {
        /// <summary>Application.persistentDataPath (PlayerPrefs live here); UNITY_PERSISTENT_DATA_PATH overrides it.</summary>
        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");
    }
}
