/*
 * Moves a crow that flies from a random spot above the scene to a fruit chosen by FruitPickerMain,
 * grabs it on contact, carries it to a random exit point, drops it and returns after a delay.
 * stealState drives the cycle: 0 flying to the target, 1 carrying, 2 leaving without fruit and 3
 * waiting at the exit. Update moves toward the target in state 0 and toward endPosition in every
 * other state. Trigger contact with a fruit starts a theft, and other scripts call MoveAway to
 * send the crow off early. SetCrowEnabled starts the first run after a delay.
 */
using UnityEngine;
using Control;

namespace Games.FruitPicker
{
	public class CrowScript : MonoBehaviour
	{
		/// <summary>
		/// Units per second; Start replaces it with the value GetSpeed gives for the difficulty.
		/// </summary>
		private float speed = 0.4f;
		public CursorFPScript cursorScript;

		public GameObject target;
		private Vector3 initPosition; //Starting position
		private float initScale; //Initial scale
		private Vector3 endPosition; //Final position
		private bool crowEnabled = false;
		private int stealState; //Can be 0 normal movement towards target, 1 stealing, 2 moving away, 3 gone 
		private GameObject stealObject;
		/// <summary>
		/// Seconds the crow hovers on its target before it gives up and leaves.
		/// </summary>
		private float backTimer = 0.4f;
		/// <summary>
		/// Seconds spent at the exit point before StartCrow begins a new run; StartCrow resets it
		/// to RESET_TIME.
		/// </summary>
		private float resetTimer = 5f;
		private float RESET_TIME = 5f;

		public AudioClip birdSound;              // The sound the crow will play when it steals fruit.
		public UnityEngine.Audio.AudioMixerGroup mainMixerGroup; // Reference to assign the AudioMixerGroup.
		AudioSource audioSource;                 
	
	
		
		/// <summary>
		/// Uses the AudioSource already on the object or adds one, so the theft sound has a source
		/// to play from.
		/// </summary>
		void Awake ()
		{
			// Assign the AudioMixerGroup to produce the correct sounds.
			// Get the attached AudioSource component only once.
			audioSource = GetComponent<AudioSource>();
			
            // If missing, add the AudioSource automatically.
            if(audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

			// Assure that the GameObject will never play a sound on awake.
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
			speed = GetSpeed(FruitPickerStatic.appleMain.difficulty);
			initPosition = new Vector3(UnityEngine.Random.Range(-1.8f,1.5f), UnityEngine.Random.Range(1.4f, 1.6f), 0f);
			transform.position = initPosition; 
			initScale = transform.localScale.x;
		}

		// Update is called once per frame
		void Update ()
		{
			// Nothing moves until DelayedStart has set crowEnabled, and that happens only after
			// its wait.
			if(crowEnabled)
			{
				if(transform == null)
				{
					return;
				}
				// Distance covered per frame; for example, the Hard speed of 0.9 at 60 frames per
				// second gives 0.015 units per frame.
				float step = speed * Time.deltaTime; 
				

				//Move crow it's normal movement
				if(stealState == 0) 
				{
					transform.position = Vector3.MoveTowards(transform.position, target.transform.position, step);
					
					if(transform.position.x < target.transform.position.x)
					{
						// Negating the x scale mirrors the sprite so it faces the way it travels;
						// it is flipped when the target lies to its right.
						transform.localScale = EllevikMathf.SetX(-1f * initScale, transform.localScale);
					}
					else
					{
						transform.localScale = EllevikMathf.SetX(initScale, transform.localScale);
					}
				}
				//Move crow away with fruit
				else 
				{
					transform.position = Vector3.MoveTowards(transform.position, endPosition, step);

					if(transform.position.x < endPosition.x)
					{
						transform.localScale = EllevikMathf.SetX(-1f * initScale, transform.localScale);
					}
					else
					{
						transform.localScale = EllevikMathf.SetX(initScale, transform.localScale);
					}
				}

				//Move Fruit too if it's being stolen
				if(stealState == 1 && stealObject != null)
				{
					// The stolen fruit is held just right of and below the crow and keeps its own
					// depth.
					stealObject.transform.position = new Vector3(transform.position.x + 0.05f, transform.position.y - 0.05f, stealObject.transform.position.z);
				}
				
				//Wait at target position
				if(stealState == 0 && transform.position == target.transform.position )
				{
					// The exact position check works because MoveTowards lands precisely on the
					// target once the remaining distance is under one step.
					backTimer -= Time.deltaTime;
					if(backTimer < 0)
					{
						stealState = 2;
					}
				}
				
				//Reset position
				if(transform.position == endPosition)
				{
					//Reset fruit
					stealState = 3;
					// While the crow is at the exit, any fruit it still references is dropped to y
					// = -1.8 with gravity turned back on.
					if(stealObject != null)
					{
						stealObject.transform.position = EllevikMathf.SetY(-1.8f, stealObject.transform.position);
						stealObject.GetComponent<Rigidbody>().useGravity = true;
					}
					// After RESET_TIME seconds at the exit, a new run starts from a fresh random
					// position.
					resetTimer -= Time.deltaTime;
					if(resetTimer < 0)
					{
						StartCrow();
					}
				}
			}
		}

		/// <summary>
		/// Easy gives 0.4, Medium 0.5 and Hard 0.9; an unknown difficulty logs an error and falls
		/// back to 1.
		/// </summary>
		static float GetSpeed(Difficulty difficulty)
		{
			switch(difficulty)
			{
				case Difficulty.Easy:   return 0.4f;
				case Difficulty.Medium: return 0.5f;
				case Difficulty.Hard:   return 0.9f;
			}
			Debug.LogError(string.Format("Difficulty {0} was not defined.", difficulty));
			return 1f;
		}

		public void SetStealState(int st)
		{
			stealState = st;

		}

		public int GetStealState()
		{
			return stealState;
		}

		/// <summary>
		/// Start points are random with x in [-1.8, 1.5] and y in [1.4, 1.6]; exits use the same x
		/// range and y in [1.5, 2]. If no fruit is left to target, the crow is put straight at the
		/// exit in state 3, so Update waits RESET_TIME there and then tries again.
		/// </summary>
		public void StartCrow()
		{

			//Calculate positions
			initPosition = new Vector3(UnityEngine.Random.Range(-1.8f, 1.5f), UnityEngine.Random.Range(1.4f, 1.6f), 0f);
			endPosition = new Vector3(UnityEngine.Random.Range(-1.8f, 1.5f), UnityEngine.Random.Range(1.5f, 2f), 0f);
			target  = FruitPickerStatic.appleMain.GetNextTarget();
			transform.position = initPosition;
			
			//Adjust state
			if(target != null)
			{
				stealState = 0;
			}
			else
			{
				stealState = 3;
				transform.position = endPosition;
			}
			resetTimer = RESET_TIME;
		}

		/// <summary>
		/// Only a crow that is still approaching turns back; one already carrying fruit keeps it.
		/// </summary>
		public void MoveAway()
		{
			if(stealState == 0)
			{
				stealState = 2;
			}
		}

		/// <summary>
		/// Each call starts its own coroutine, which waits RESET_TIME seconds before the first
		/// StartCrow and only then applies st.
		/// </summary>
		public void SetCrowEnabled(bool st)
		{
			StartCoroutine(DelayedStart(st));
		}
		
		private System.Collections.IEnumerator DelayedStart(bool st)
		{
			initPosition = new Vector3(UnityEngine.Random.Range(-1.8f, 1.5f), UnityEngine.Random.Range(1.4f, 1.6f), 0f);
			transform.position = initPosition;
			yield return new WaitForSeconds(RESET_TIME);
			StartCrow();
			crowEnabled = st;
		}

		/// <summary>
		/// Steals only while approaching. A fruit in state 1, held by the cursor, is taken from the
		/// player through FruitStolen, which marks it stolen; a fruit in state 0 is taken from the
		/// tree; fruit in any other state is ignored.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			if(stealState == 0)
			{
				if(other.gameObject.tag == "Fruit")
				{
					int state = other.gameObject.GetComponent<FruitScript>().GetState();
					if(state == 1)
					{
						if (birdSound != null && audioSource != null)
						{
							audioSource.PlayOneShot(birdSound);
						}
						stealState = 1;
						stealObject = other.gameObject;
						cursorScript.FruitStolen();
					}
					else if(state == 0)
					{
						if (birdSound != null && audioSource != null)
						{
							audioSource.PlayOneShot(birdSound);
						}
						stealState = 1;
						stealObject = other.gameObject;
					}	
				}
			}
		}

		/// <summary>
		/// Losing contact with the carried fruit ends the carry, and the crow then leaves without
		/// it.
		/// </summary>
		void OnTriggerExit(Collider other)
		{
			if(other.gameObject == stealObject)
				{
					stealState = 2;
					stealObject = null;
				}
		}

	}
}
