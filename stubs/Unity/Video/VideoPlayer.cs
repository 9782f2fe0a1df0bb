// Stand-in of UnityEngine.Video.VideoPlayer and VideoClip (Unity's engine API) for running the scripts under plain .NET.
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

    /// <summary>A player that shows nothing.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public VideoClip clip { get; set; }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
