// Stand-in of UnityEngine.TextAsset (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>A text file asset; none ship with the scripts, so it is always empty.</summary>
    public class TextAsset : Object
    {
        public string text => "";
    }
}
