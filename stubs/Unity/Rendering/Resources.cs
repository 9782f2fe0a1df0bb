// Stand-in of UnityEngine.Resources (Unity's engine API) for running the scripts under plain .NET.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The project ships no Resources folder: a Sprite path loads as a blank 1920 x 1080 placeholder picture
    /// (the size of the photos), the same object for the same path until UnityStandIn.Engine.Reset; anything else is null.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        static Resources()
        {
            UnityStandIn.Engine.Resetting += sprites.Clear;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Sprite))
            {
                return null;
            }
            if (!sprites.TryGetValue(path, out Sprite sprite))
            {
                string assetName = System.IO.Path.GetFileName(path);
                var texture = new Texture2D(1920, 1080) { name = assetName };
                sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = assetName;
                sprites[path] = sprite;
            }
            return sprite as T;
        }
    }
}
