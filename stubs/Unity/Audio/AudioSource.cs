// Stand-in of UnityEngine.AudioSource (Unity's engine API) for running the scripts under plain .NET.
using System;
using UnityEngine.Audio;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// A silent source that keeps its settings. Play makes isPlaying true until Stop or Pause (the clip's length
    /// is not timed); every Play, PlayOneShot and PlayClipAtPoint is recorded in UnityStandIn.Media.Played.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private float volumeValue = 1f;
        [NonSerialized] private bool playing;

        public AudioClip clip { get; set; }

        public float volume
        {
            get => volumeValue;
            set => volumeValue = Mathf.Clamp01(value);
        }

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public bool mute { get; set; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>True from Play until Stop or Pause, while the source is enabled on an active object.</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !isActiveAndEnabled)
                {
                    playing = false;
                }
                return playing;
            }
        }

        private bool CanPlay()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return false;
            }
            return true;
        }

        public void Play()
        {
            if (!CanPlay())
            {
                return;
            }
            playing = clip != null;
            if (playing)
            {
                Media.Record(this, clip, volume);
            }
        }

        public void Stop() => playing = false;

        public void Pause() => playing = false;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (CanPlay())
            {
                Media.Record(this, clip, volume * volumeScale);
            }
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null)
            {
                throw new ArgumentNullException(nameof(clip));
            }
            Media.Record(null, clip, volume);
        }
    }
}
