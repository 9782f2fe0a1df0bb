// Stand-in of UnityEngine.AudioSource (Unity's engine API) for running the scripts under plain .NET.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>A silent source that keeps its settings; playing a disabled source or a null clip warns, as in Unity.</summary>
    public class AudioSource : Behaviour
    {
        private float volumeValue = 1f;

        public AudioClip clip { get; set; }

        public float volume
        {
            get => volumeValue;
            set => volumeValue = Mathf.Clamp01(value);
        }

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        private void WarnIfDisabled()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
            }
        }

        public void Play() => WarnIfDisabled();

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            WarnIfDisabled();
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null)
            {
                throw new ArgumentNullException(nameof(clip));
            }
        }
    }
}
