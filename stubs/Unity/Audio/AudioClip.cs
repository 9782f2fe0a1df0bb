// Stand-in of UnityEngine.AudioClip (Unity's engine API) for running the scripts under plain .NET.
using System;

namespace UnityEngine
{
    /// <summary>A clip without samples; only its length matters (scripts wait for it).</summary>
    public sealed class AudioClip : Object
    {
        private int sampleCount;
        private int sampleRate = 44100;

        private AudioClip()
        {
        }

        /// <summary>Length in seconds: samples divided by frequency.</summary>
        public float length => sampleRate > 0 ? (float)sampleCount / sampleRate : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0)
            {
                throw new ArgumentException("Length of created clip must be larger than 0");
            }
            if (channels <= 0)
            {
                throw new ArgumentException("Number of channels in created clip must be greater than 0");
            }
            if (frequency <= 0)
            {
                throw new ArgumentException("Frequency in created clip must be greater than 0");
            }
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }
    }
}
