// Stand-in of UnityEngine.Animation (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>A legacy animation component that plays nothing: Play makes isPlaying true until Stop.</summary>
    public class Animation : Behaviour
    {
        [NonSerialized] private bool playing;

        public bool isPlaying => playing && isActiveAndEnabled;

        public bool Play()
        {
            playing = isActiveAndEnabled;
            return playing;
        }

        public void Stop() => playing = false;
    }
}
