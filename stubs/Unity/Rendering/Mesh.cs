// Stand-in of UnityEngine.Mesh and UnityEngine.MeshFilter (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>Geometry asset; only its identity and name matter here.</summary>
    public sealed class Mesh : Object
    {
    }

    public sealed class MeshFilter : Component
    {
        /// <summary>The mesh the renderer would draw.</summary>
        public Mesh mesh { get; set; }
    }
}
