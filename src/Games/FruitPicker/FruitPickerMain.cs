/*
 * Runs the fruit-picking levels. For each level it lays out a background, a tree, a basket and a
 * set of fruit, then watches until no fruit is left on the tree or in hand, scores and loads the
 * next level. Levels follow a 12-entry order drawn in Start and looked up in SetLevel, and a new
 * order is drawn after the twelfth. It registers itself in FruitPickerStatic during Awake so the
 * crow and fruit scripts can call it, and it gives the crow its next target through GetNextTarget.
 * The crow is active only above Easy.
 */
using Control;
using UnityEngine;

namespace Games.FruitPicker
{
	public class FruitPickerMain : AbstractGameController
	{
		public static int deltaScoreFP = 0;

		public GameObject RedApplePrefab;
		public GameObject GreenApplePrefab;
		public GameObject TangerinePrefab;
		public GameObject Crow;

		/// <summary>
		/// Indexed by the 1-based Scene, TreeNr and BasketNr values minus one, so these arrays must
		/// hold at least 6, 5 and 3 entries.
		/// </summary>
		public GameObject[] Backgrounds = new GameObject[6];
		public GameObject[] Trees = new GameObject[5];
		public GameObject[] Baskets = new GameObject[3];
		private GameObject[] Fruits;
		private int Scene = 1;
		private int TreeNr = 1;
		private int BasketNr = 1;
		private int NrOfFruits = 8;
		private bool sceneActive = false; 
		private bool crowActive = false; 
		private int _gameLevel = 1;


		private float TreePosition;
		private float BasketPosition;
		/// <summary>
		/// Level order for the current round; each entry serves as the level number in SetLevel,
		/// read at index _gameLevel from 0 to 11.
		/// </summary>
		private int[] _randomLevels;

		public AudioClip nextLev;              // The sound the next level will play.
    	bool changedLevel = false;             // Whether or not the level has been changed.
		public AudioClip gameComplete; 
		public UnityEngine.Audio.AudioMixerGroup mainMixerGroup; // Reference to assign the AudioMixerGroup.
		AudioSource audioSource;                 
    	

		void Awake ()
		{
			difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
			if(difficulty != Difficulty.Easy)
			{
				crowActive = true;
			}
			else
			{
				crowActive = false;
			}
			// Set in Awake so it is in place when the crow's Start reads the difficulty through
			// it.
			FruitPickerStatic.appleMain = this;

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

		// Use this for initialization
		void Start ()
		{
			SetupGameUI ();
			_gameLevel = 0;
			// Draws the order for the first round, and SetScene then builds its first level at
			// once.
			_randomLevels = EllevikMathf.NonRepeatingRandomGenerator(12, 12);
			sceneActive = false;
			changedLevel = false;
			SetScene();
		}

		void Update()
		{
			if(sceneActive)
			{
				//Find out if all fruit are in the basket
				bool sceneCompleted = true;
				// A level is done when every fruit has a state of 2 or more, so fruit in the
				// basket, dropped or stolen all count as finished.
				for(int i=0; i<Fruits.Length; i++)
				{
					if (Fruits[i].GetComponent<FruitScript>().GetState() < 2)
					{
						sceneCompleted = false;
					}
				}

				//If yes, move to next level by increasing _gameLevel
				if(sceneCompleted)
				{
					if (nextLev != null && audioSource != null)
					{
						audioSource.PlayOneShot(nextLev);
					}
					// Clearing sceneActive first stops the same completion from being scored again
					// during the two-second wait before SetScene.
					sceneActive = false;
					AddScore(75);
					_gameLevel++;
					//Bonus rule: The last level of each round cannot be the first level of the next round.
					if(_gameLevel > 11)
					{
						// The last level is saved before the new order is drawn. If the new order
						// would start with it, it swaps places with entry 7: a round ending on
						// level 5 followed by an order starting with 5 moves 5 to position 7 and
						// brings entry 7 to the front.
						int last_level = _randomLevels[11]; 
						_randomLevels = EllevikMathf.NonRepeatingRandomGenerator(12, 12);
						if(_randomLevels[0] == last_level)
						{
							_randomLevels[0] = _randomLevels[7];
							_randomLevels[7] = last_level;
						}
						_gameLevel = 0;
					}
					Invoke("SetScene", 2);
				}
			}
			// When changedLevel is set, the level at the current _gameLevel is rebuilt after half
			// a second.
			if(changedLevel)
			{
				changedLevel = false;
				sceneActive = false;
	            Invoke("SetScene", 0.5f);
			}
		}

		/// <summary>
		/// SetLevel picks the settings, and only the matching background, tree and basket are left
		/// active. The tree and basket get random x positions, old fruit are destroyed and new
		/// fruit are spawned around the tree. The crow is then restarted and the scene is marked
		/// active.
		/// </summary>
		void SetScene()
		{
			sceneActive = false;
			SetLevel();

			//Disable all backgraunds and set the correct one (from loaded Scene value)
			for(int i=0; i<6;i++)
				Backgrounds[i].SetActive(false);
			Backgrounds[Scene-1].SetActive(true);

			//Disable all trees, Calculate tree position, set correct tree (from loaded TreeNr value)
			for(int i=0; i<5; i++)
				Trees[i].SetActive(false);
			// Scene 2 keeps the tree on the right side, and scene 4 keeps both the tree and the
			// basket on the left.
			switch (Scene)
			{
				case 1: TreePosition = Random.Range(-0.75f , 0.75f); break;
				case 2: TreePosition = Random.Range(0.1f, 0.75f); break;
				case 3: TreePosition = Random.Range(-0.75f , 0.75f); break;
				case 4: TreePosition = Random.Range(-0.55f , -0.2f); break;
				case 5: TreePosition = Random.Range(-0.75f , 0.75f); break;
				case 6: TreePosition = Random.Range(-0.75f , 0.75f); break;
				default: TreePosition = Random.Range(-0.75f , 0.75f); break;
			}
			Trees[TreeNr-1].transform.position = EllevikMathf.SetX(TreePosition, Trees[TreeNr-1].transform.position);
			Trees[TreeNr-1].SetActive(true);

			//Disable all baskets, Calculate basket position, set correct basket (from loaded BasketNr value)
			for(int i=0; i<3; i++)
			{
				Baskets[i].SetActive(false);
			}
			if(Scene == 4)
			{
				BasketPosition = Random.Range(-0.8f, -0.25f);
			}
			else
			{
				BasketPosition = Random.Range(-0.8f, 0.8f);
			}
			Baskets[BasketNr-1].transform.position = EllevikMathf.SetX(BasketPosition, Baskets[BasketNr-1].transform.position);
			Baskets[BasketNr-1].SetActive(true);

			//Clear Fruits array
			if(Fruits != null)
			{
				// Fruit are children of this object and are destroyed before the array is
				// replaced, so no fruit carries over between levels.
				for(int i=0; i<Fruits.Length; i++)
				{
					if(Fruits[i] != null)
					{
						Destroy(Fruits[i].gameObject);
					}
				}
			}
			//Recreate Fruits array with random colors
			Fruits = new GameObject[NrOfFruits];
			for(int i=0; i<NrOfFruits; i++)
			{
				//Calculate positions
				Vector3 position = new Vector3(0f, 0f, 0f);
				// Each tree type has its own spawn box centred on the tree's x. For example, tree
				// 1 at TreePosition 0.5 places fruit at x between 0.15 and 0.85 and y between -0.2
				// and 0.48, with a small random depth.
				switch (TreeNr)
				{
					case 1: position = new Vector3(Random.Range(-0.35f + TreePosition , 0.35f  + TreePosition), Random.Range(-0.2f, 0.48f), Random.Range(-0.03f, 0.03f)); break;
					case 2: position = new Vector3(Random.Range(-0.38f + TreePosition , 0.38f  + TreePosition), Random.Range(-0.35f, 0.65f), Random.Range(-0.03f, 0.03f)); break;
					case 3: position = new Vector3(Random.Range(-0.7f  + TreePosition ,  0.5f  + TreePosition), Random.Range(-0.3f, 0.8f) , Random.Range(-0.03f, 0.03f)); break;
					case 4: position = new Vector3(Random.Range(-0.5f  + TreePosition ,  0.4f  + TreePosition), Random.Range(-0.3f, 0.8f) , Random.Range(-0.03f, 0.03f)); break;
					case 5: position = new Vector3(Random.Range(-0.45f + TreePosition , 0.45f + TreePosition), Random.Range(0.1f, 0.8f) , Random.Range(-0.03f, 0.03f)); break;
					default: position = new Vector3(Random.Range(-0.3f + TreePosition , 0.3f + TreePosition), Random.Range(-0.3f, 0.3f), Random.Range(-0.03f, 0.03f)); break;
				}
				//Instantiate fruits
				switch (TreeNr)
				{
					// The tree type also decides the fruit: trees 1 and 3 get red apples, 2 and 5
					// tangerines, and 4 green apples.
					case 1: Fruits[i] = Instantiate(RedApplePrefab, position,   RedApplePrefab.transform.rotation, transform); break;
					case 2: Fruits[i] = Instantiate(TangerinePrefab, position,     TangerinePrefab.transform.rotation, transform); break;
					case 3: Fruits[i] = Instantiate(RedApplePrefab, position,   RedApplePrefab.transform.rotation, transform); break;
					case 4: Fruits[i] = Instantiate(GreenApplePrefab, position, GreenApplePrefab.transform.rotation, transform); break;
					case 5: Fruits[i] = Instantiate(TangerinePrefab, position,     TangerinePrefab.transform.rotation, transform); break;
					default: Fruits[i] = Instantiate(RedApplePrefab, position,  RedApplePrefab.transform.rotation, transform); break;
				}
			}

			// Called for every level, so the crow gets a new delayed start each time a scene is
			// built.
			Crow.GetComponent<CrowScript>().SetCrowEnabled(crowActive);

			//Activate scene
			sceneActive = true;
		}

		/// <summary>
		/// Maps the level number to a scene, tree, basket and fruit count; a number outside 0 to 11
		/// leaves the previous settings in place.
		/// </summary>
		void SetLevel()
		{
			switch(_randomLevels[_gameLevel])
			{

				case 0: Scene = 1; //1
				TreeNr = 1; 
				BasketNr = 3;
				NrOfFruits = 6;
				break;

				case 1: Scene = 1; //2
				TreeNr = 2; 
				BasketNr = 2;
				NrOfFruits = 8; 
				break;

				case 2: Scene = 2; //3
				TreeNr = 3; 
				BasketNr = 3;
				NrOfFruits = 7; 
				break;

				case 3: Scene = 2; //4
				TreeNr = 1; 
				BasketNr = 2;
				NrOfFruits = 9; 
				break;

				case 4: Scene = 3; //5
				TreeNr = 4;
				BasketNr = 2; 
				NrOfFruits = 9; 
				break;

				case 5: Scene = 3; //6
				TreeNr = 2; 
				BasketNr = 1;
				NrOfFruits = 14;
				break;

				case 6: Scene = 4; //7
				TreeNr = 1; 
				BasketNr = 1;
				NrOfFruits = 13;
				break;

				case 7: Scene = 4; //8
				TreeNr = 3;
				BasketNr = 2;  
				NrOfFruits = 14; 
				break;

				case 8: Scene = 5; //9
				TreeNr = 1; 
				BasketNr = 2;
				NrOfFruits = 11; 
				break;

				case 9: Scene = 5; //10
				TreeNr = 4; 
				BasketNr = 1; 
				NrOfFruits = 14; 
				break;

				case 10: Scene = 6; //11
				TreeNr = 5; 
				BasketNr = 2;
				NrOfFruits = 15;
				break;

				case 11: Scene = 6; //12
				TreeNr = 5;
				BasketNr = 1; 
				NrOfFruits = 19; 
				break;
			}
		}
		/// <summary>
		/// Returns the first fruit in hand (state 1) as soon as one is found, otherwise a random
		/// fruit still on the tree (state 0). It returns null when there are none, which StartCrow
		/// treats as nothing to steal.
		/// </summary>
		public GameObject GetNextTarget()
		{
			//Check if all fruit are picket and in hand
			if(Fruits == null)
			{
				return null;
			}
			System.Collections.Generic.List<GameObject> fruits_on_tree = new System.Collections.Generic.List<GameObject>();
			// Fruit in the basket, dropped or stolen are never chosen.
			for(int i=0; i<Fruits.Length; i++)
			{
				if(Fruits[i].GetComponent<FruitScript>().state == 0)
				{
					fruits_on_tree.Add(Fruits[i]);
				}
				else if(Fruits[i].GetComponent<FruitScript>().state == 1)
				{
					return Fruits[i];
				}
			}
			if(fruits_on_tree.Count > 0)
			{
				return fruits_on_tree[Random.Range(0, fruits_on_tree.Count)];
			}
			return null;
		}
	}
}
