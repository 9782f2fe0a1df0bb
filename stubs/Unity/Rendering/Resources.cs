// Stand-in of UnityEngine.Resources (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path from what UnityStandIn.Assets provides: an asset added there, a text file
    /// under its folder for a TextAsset, or else, for a Sprite, a blank placeholder picture.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => UnityStandIn.Assets.Load(path, typeof(T)) as T;
    }
}
