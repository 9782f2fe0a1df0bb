// Stand-in of UnityEngine.Video.VideoPlayer and VideoClip (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine.Video
{
    /// <summary>A clip without frames. Tests make one with UnityStandIn.Media.VideoClip.</summary>
    public sealed class VideoClip : Object
    {
        private VideoClip()
        {
        }

        internal static VideoClip Make(string name) => new VideoClip { name = name };
    }

    /// <summary>A player that shows nothing: Play makes isPlaying true until Stop or Pause.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        [NonSerialized] private bool playing;

        public VideoClip clip { get; set; }

        public bool isLooping { get; set; }

        public bool isPlaying => playing && isActiveAndEnabled;

        public void Play() => playing = isActiveAndEnabled;

        public void Stop() => playing = false;

        public void Pause() => playing = false;
    }
}
