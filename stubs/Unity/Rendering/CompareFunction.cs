// Stand-in of UnityEngine.Rendering.CompareFunction (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        NotEqual = 6
    }
}
