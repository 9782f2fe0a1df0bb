// Stand-in of the UnityEngine.Playables namespace (Unity's engine API): imported by the scripts, none of its types used.
namespace UnityEngine.Playables
{
    /// <summary>Plays a timeline; inert.</summary>
    public class PlayableDirector : Behaviour
    {
    }
}
