// Stand-in of UnityEngine.TextAsset (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        private string textValue;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            textValue = text ?? "";
        }

        public string text => textValue;

        public override string ToString() => textValue;
    }
}
