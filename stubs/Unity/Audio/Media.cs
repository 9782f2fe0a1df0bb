// The stand-in's own control surface (not Unity API): makes the media assets a scene would reference
// (mixers; clips come from AudioClip.Create).
using UnityEngine.Audio;

namespace UnityStandIn
{
    public static partial class Media
    {
        public static AudioMixer Mixer(string name) => new AudioMixer { name = name };

        public static AudioMixerGroup MixerGroup(AudioMixer mixer, string name) => new AudioMixerGroup { name = name, audioMixer = mixer };
    }
}
