// Stand-in of UnityEngine.AudioListener (Unity's engine API) for running the scripts under plain .NET.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        static AudioListener()
        {
            UnityStandIn.Engine.Resetting += () =>
            {
                volume = 1f;
                pause = false;
            };
        }

        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
