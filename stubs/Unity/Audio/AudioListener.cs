// Stand-in of UnityEngine.AudioListener (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    /// <summary>Hears nothing; the scripts only enable and disable it.</summary>
    public class AudioListener : Behaviour
    {
    }
}
