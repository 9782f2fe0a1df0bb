/*
 * Game controller for the snowball scene. Awake reads the difficulty and registers this instance
 * in SnowballLocationPointer. Because Unity runs all Awake calls before any Start,
 * LevelController's Start can read the difficulty safely. Awake also makes sure an AudioSource
 * exists and routes it to the main mixer group when one is assigned. The static fields hold
 * game-wide values that outlive any one instance.
 */
using Control;
using UnityEngine;
using UnityEngine.Audio;

namespace Games.Snowball
{
    public class SnowballMain : AbstractGameController
    {
        public static bool introOn_snowball = true;
        public static int deltaScore_sb = 0;
        public static int gameState = 1;
        public static int gameLevel = 1;
        public static float bonusTimer = 0f;

        public AudioClip gameComplete;
        public AudioMixerGroup mainMixerGroup;

        private AudioSource audioSource;
        void Awake()
        {
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            SnowballLocationPointer.mainScript = this;

            audioSource = GetComponent<AudioSource>();
            if(audioSource == null)
            {
                // The AudioSource is added if missing, so PlayGameCompleteSound has a source to
                // play through.
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;

            if (mainMixerGroup != null)
            {
                audioSource.outputAudioMixerGroup = mainMixerGroup;
            }
            else
            {
                Debug.LogWarning("Main Mixer Group not assigned in the SnowballMain Inspector.", this);
            }
        }

        // Use this for initialization
        void Start()
        {
            SetupGameUI();
        }

        public void PlayGameCompleteSound()
        {
            if (audioSource != null && gameComplete != null)
            {
                // PlayOneShot lets the clip overlap anything else playing on this source.
                audioSource.PlayOneShot(gameComplete);
            }
        }
    }

}
