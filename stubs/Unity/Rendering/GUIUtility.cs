// Stand-in of UnityEngine.GUIUtility (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    public class GUIUtility
    {
        /// <summary>The system clipboard; here a process-wide string that tests can read.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
