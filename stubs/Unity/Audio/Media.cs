// The stand-in's own control surface (not Unity API): makes the media assets a scene would reference
// (mixers; clips come from AudioClip.Create) and records the sounds played, so tests can see them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace UnityStandIn
{
    public static partial class Media
    {
        /// <summary>One sound started: the source (null for AudioSource.PlayClipAtPoint), the clip and its volume.</summary>
        public readonly struct Sound
        {
            public Sound(AudioSource source, AudioClip clip, float volume)
            {
                Source = source;
                Clip = clip;
                Volume = volume;
            }

            public AudioSource Source { get; }
            public AudioClip Clip { get; }
            public float Volume { get; }
        }

        /// <summary>Only the latest sounds are kept, so a long run does not grow without end.</summary>
        private const int MaxSounds = 1000;
        private static readonly List<Sound> sounds = new List<Sound>();

        static Media()
        {
            Engine.Resetting += ClearPlayed;
        }

        /// <summary>The sounds started since the last Engine.Reset or ClearPlayed, oldest first.</summary>
        public static List<Sound> Played => new List<Sound>(sounds);

        public static void ClearPlayed() => sounds.Clear();

        internal static void Record(AudioSource source, AudioClip clip, float volume)
        {
            if (sounds.Count >= MaxSounds)
            {
                sounds.RemoveAt(0);
            }
            sounds.Add(new Sound(source, clip, volume));
        }

        public static AudioMixer Mixer(string name) => new AudioMixer { name = name };

        public static AudioMixerGroup MixerGroup(AudioMixer mixer, string name) => new AudioMixerGroup { name = name, audioMixer = mixer };
    }
}
