// Stand-in of UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer whose exposed parameters are whatever was set. Tests make one with UnityStandIn.Media.Mixer.</summary>
    public class AudioMixer : Object
    {
        [NonSerialized] private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        internal AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>False for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    /// <summary>A group of a mixer. Tests make one with UnityStandIn.Media.MixerGroup.</summary>
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer { get; internal set; }
    }
}
