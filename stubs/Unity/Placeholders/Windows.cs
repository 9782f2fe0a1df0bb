// Stand-in of the UnityEngine.Windows namespace (Unity's engine API): imported by the scripts, none of its types used.
namespace UnityEngine.Windows
{
    /// <summary>Windows crash reporting; inert.</summary>
    public static class CrashReporting
    {
    }
}
