// Stand-in of UnityEngine.Light and UnityEngine.Skybox (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>Light settings; nothing is lit.</summary>
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;
    }

    /// <summary>A camera's own skybox; nothing is drawn.</summary>
    public sealed class Skybox : Behaviour
    {
    }
}
