// Stand-in of UnityEngine.Grid (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>The layout grid of tilemaps; the scripts only hold a reference to one.</summary>
    public sealed class Grid : Behaviour
    {
    }
}
