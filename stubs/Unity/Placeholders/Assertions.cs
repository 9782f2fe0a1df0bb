// Stand-in of the UnityEngine.Assertions namespace (Unity's engine API): imported by the scripts, none of its types used.
namespace UnityEngine.Assertions
{
    /// <summary>Unity's assertion helpers; the scripts call none of them.</summary>
    public static class Assert
    {
    }
}
