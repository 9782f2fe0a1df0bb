// The stand-in's own control surface (not Unity API): makes the video clips a scene would reference.
using UnityEngine.Video;

namespace UnityStandIn
{
    public static partial class Media
    {
        public static VideoClip VideoClip(string name) => UnityEngine.Video.VideoClip.Make(name);
    }
}
