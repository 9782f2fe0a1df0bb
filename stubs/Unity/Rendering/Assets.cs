// The stand-in's own control surface (not Unity API): the assets Resources.Load finds, since the project ships none.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Assets
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, Object> added = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt" };

        static Assets()
        {
            Engine.Resetting += Clear;
        }

        /// <summary>Folder standing for the project's Resources folders: Load&lt;TextAsset&gt;("a/b") reads a/b.txt (or .json ...) here.</summary>
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Size in pixels of the blank picture a Sprite path without an asset loads as (the photos are 1920 x 1080).</summary>
        public static int PlaceholderWidth { get; set; } = 1920;

        public static int PlaceholderHeight { get; set; } = 1080;

        /// <summary>Makes Resources.Load(path) return this asset (path as the code passes it, without extension).</summary>
        public static void Add(string path, Object asset)
        {
            lock (gate)
            {
                added[path] = asset;
            }
        }

        /// <summary>Forgets added and loaded assets (also done by Engine.Reset).</summary>
        public static void Clear()
        {
            lock (gate)
            {
                added.Clear();
                loaded.Clear();
            }
        }

        internal static Object Load(string path, Type type)
        {
            lock (gate)
            {
                if (added.TryGetValue(path, out Object asset) && type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                string key = type.FullName + ":" + path;
                if (loaded.TryGetValue(key, out asset) && asset != null)
                {
                    return asset;
                }
                asset = Create(path, type);
                if (asset != null)
                {
                    loaded[key] = asset;
                }
                return asset;
            }
        }

        private static Object Create(string path, Type type)
        {
            string assetName = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && ResourcesFolder != null)
            {
                foreach (string extension in textExtensions)
                {
                    string file = Path.Combine(ResourcesFolder, path + extension);
                    if (File.Exists(file))
                    {
                        return new TextAsset(File.ReadAllText(file)) { name = assetName };
                    }
                }
            }
            if (type == typeof(Sprite))
            {
                var texture = new Texture2D(PlaceholderWidth, PlaceholderHeight) { name = assetName };
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = assetName;
                return sprite;
            }
            return null;
        }
    }
}
