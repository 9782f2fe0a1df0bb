using Control;
using UnityEngine;

namespace Games.FruitPicker
{
	public class FruitScript : MonoBehaviour 
	{
		public AudioClip releaseSound;              // The sound the fruit will play when it is released.
		public AudioClip pickSound;              // The sound the fruit will play when it is picked.
		/// <summary>
		/// Only 2 ends a level as scored; 3 and 4 also finish the fruit without points.
		/// </summary>
		public int state = 0; //0 not picked, 1 picked, 2 collided with basket, 3 dropped, 4 stolen
		private int prev_state = 0;
		public UnityEngine.Audio.AudioMixerGroup mainMixerGroup; // Reference to assign the AudioMixerGroup.
		AudioSource audioSource;                 
	
		void Awake()
		{
			// Get or add the AudioSource component
			audioSource = GetComponent<AudioSource>();
			if (audioSource == null)
			{
				audioSource = gameObject.AddComponent<AudioSource>();
			}

			audioSource.playOnAwake = false;

			if (mainMixerGroup != null) {
				// Inject the MixerGroup as an output to the AudioSource.
				audioSource.outputAudioMixerGroup = mainMixerGroup;
			} else {
				Debug.LogWarning ("Main Mixer Group not assigned in the Inspector.", this);
			}
		}

		void Start () 
		{
			state = 0;
			prev_state = 0;
		}
		
		void Update () 
		{
			// Below y -1.5 the fruit counts as dropped; the crow is sent away only on the first
			// frame of it.
			if(transform.position.y < -1.5)
			{
				if(state != 3)
				{
					FruitPickerStatic.appleMain.Crow.GetComponent<CrowScript>().MoveAway();
				}
				state = 3;
			}
			// Clamp keeps a falling fruit from dropping out of view.
			if(transform.position.y < -2.5)
			{
				transform.position = EllevikMathf.SetY(-2.5f, transform.position);
			}

			// prev_state catches changes made by other scripts between frames so each sound and
			// score fires once per change.
			if(prev_state != 1 && state == 1)
			{
				if(pickSound != null && audioSource != null)
				{
					audioSource.PlayOneShot(pickSound);
				}
			}

			if(prev_state == 1 && state == 2)
			{
				// In force mode the cursor already plays this sound on release, so it is skipped
				// to avoid a double play.
				if(releaseSound != null && audioSource != null && !LocationPointer.handMovementScript.forceEnabled)
				{
					PlayReleaseSound();
				}
				// Only a fruit carried straight from the hand into the basket scores 25; one that
				// falls in from state 3 scores nothing.
				FruitPickerStatic.appleMain.AddScore(25);
				FruitPickerStatic.appleMain.Crow.GetComponent<CrowScript>().MoveAway();
			}
			prev_state = state;
		}

		public void SetState(int st)
		{
			state = st;
		}

		public int GetState()
		{
			return state;
		}

		void OnTriggerStay (Collider other)
		{
			if(other.gameObject.tag == "Basket")
			{
				// Basket contact overrides any state, including stolen or dropped.
				state = 2;
			}	
		}

		public void PlayReleaseSound() {
			audioSource.PlayOneShot(releaseSound);
		}
}
}
