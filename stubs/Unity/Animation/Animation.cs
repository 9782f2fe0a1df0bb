// Stand-in of UnityEngine.Animation (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>A legacy animation component that plays nothing.</summary>
    public class Animation : Behaviour
    {
        /// <summary>True when it could play: enabled on an active object.</summary>
        public bool Play() => isActiveAndEnabled;
    }
}
