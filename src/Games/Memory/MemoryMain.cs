using System.Collections;
using Control;
using UnityEngine;

namespace Games.Memory
{
    /// <summary>
    /// Drives the memory game: a preview, then a running phase where two revealed cards are
    /// compared, then the next board once every card is gone.
    /// </summary>
    public class MemoryMain : AbstractGameController
	{
        // Public GameObjects referenced within the preFabs
        public GameObject cursor;
        public GameObject cardPrefab;

        // List of gameObjects that are set within the UI Canvas
        public Sprite[] numberSprites = new Sprite[8]; // Index: 0
        public Sprite[] colorSprites = new Sprite[8];  // Index: 1
        public Sprite[] alphabetSprites = new Sprite[8];   // Index: 2
        public Sprite[] musicSprites = new Sprite[8];  // Index: 3
        public Sprite[] shapesSprites = new Sprite[8]; // Index: 4
        public Sprite[] trafficSprites = new Sprite[8];  // Index: 5
        public Sprite[] carBrands1Sprites = new Sprite[8]; // Index: 6
        public Sprite[] carBrands2Sprites = new Sprite[8]; // Index: 7
        public Sprite[] carBrands3Sprites = new Sprite[8]; // Index: 8
        public Sprite backSprite; // The img is transparent
        private GameObject[] card = new GameObject[16]; // This will hold the game objs
        private Vector3[] cardPositions = new Vector3[16]; // These load a precoded slot positions

        /// <summary>
        /// Matches the nine sprite sets. Random.Range(0, numberOfSets) is exclusive at the top, so
        /// it gives 0..8.
        /// </summary>
        private int numberOfSets = 9;
        private int numberOfAllCards = 16; // The max num of cards in a game
        private AudioSource audio1;
        [SerializeField] private AudioClip correctClip;
        [SerializeField] private AudioClip incorrectClip;
        [SerializeField] private AudioClip startClip;
        [SerializeField] private AudioClip cardTurnClip;
        [SerializeField] private AudioClip boardCompleteClip;

        private int sprite_index;
        private int numberOfCards; // Computed internally based on the current level
        private int numberOfCardsInGame;
        /// <summary>
        /// Update only moves the cursor and checks pairs in state 2. States 0 and 1 cover loading
        /// and the preview.
        /// </summary>
        private int gameState = 0; // 0 is loading, 1 is flipping, 2 is running
        /// <summary>
        /// Set to false while a pair is being resolved, so the same two revealed cards are not
        /// counted again on later frames.
        /// </summary>
        private bool checkForPairs = true;
        private int correct;
        private int incorrect;

        private float cursor_max_speed = 2f;
        private float _gainx = 0.2f;
        private float _gainMultiplier = 1.2f;

        private Vector3 startCursorPosition;
        private bool _keyboardMode;

        public bool squeezing;
        public bool mustRelease;
        public bool isCheckingCards;

        #region LifeCycle Manager
        void Awake()
        {
	        MemoryCardLocationPointer.mainScript = this;

	        difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
	        setting2 = LocationPointer.scenarioLoader.GetCurrentSetting2();
        }

        // Use this for initialization
        void Start()
        {
            SetupGameUI();

            startCursorPosition = cursor.transform.position;
	        audio1 = GetComponent<AudioSource>();

	        cursor.GetComponent<Collider2D>().enabled = false; // disable cursor

            // This sets the initial state of Game Objects
            gameState = 0;

            SetLevel();
            SetCards();
        }

        // Update is called once per frame
        void Update()
        {
            if (gameState != 2) return;

            // Control cursor position
            if (_keyboardMode)
            {
	            // Keyboard mode: the axes pick a target offset from the cursor, and MoveTowards
	            // caps each step at cursor_max_speed units per second.
	            var targetPosition = cursor.transform.position + new Vector3(InputHelper.GetAxis("Horizontal"),
		                                             InputHelper.GetAxis("Vertical"),0) * _gainx;
				float speed = cursor_max_speed * Time.deltaTime; // convert max pixel speed of cursor to approximate speed for Vector3.MoveTowards

				cursor.transform.position = Vector3.MoveTowards(cursor.transform.position, targetPosition, speed); // smooth per frame updates of cursor

				squeezing = InputHelper.GetKey(KeyCode.X);
			}
			else
			{
				var handPos = LocationPointer.handMovementScript.filteredPosition;
				var x = (handPos.x) * (_gainMultiplier);
				var y = (handPos.y) * (_gainMultiplier);
				cursor.transform.position = new Vector3(x, y, 0);

				squeezing = LocationPointer.handMovementScript.isForcePressed; // true if down
			}

			// A release clears mustRelease, so one squeeze can count as a single press.
			if (!squeezing)
			{
				mustRelease = false;
			}

	        // 99 is only a placeholder until the first revealed card is found.
	        int firstCardValue = 99;
	        int firstCardSlot = 99;
	        var numberOfRevealedCards = 0;
	        // Starts at the full count and drops by one for each destroyed slot. Unity reports
	        // destroyed objects as null, so reaching zero means every pair was cleared.
	        numberOfCardsInGame = numberOfCards;


	        if (checkForPairs) { // Control the card matching
		        for (int i = 0; i < numberOfCards; i++)
		        {
			        if (card[i] != null)
			        {
				        if (card[i].GetComponent<MemoryCard>().isShowed()) // Icon revealed
				        {
					        numberOfRevealedCards = numberOfRevealedCards + 1; // Number of cards revealed

					        // The second revealed card in slot order triggers the comparison. Any
					        // later revealed card falls through, since the switch has no case
					        // beyond 2.
					        switch (numberOfRevealedCards)
					        {
						        case 1: // first found card
							        firstCardValue = card[i].GetComponent<MemoryCard>().getIndex(); // This it the value to compare if Icons are the same
							        firstCardSlot = i; // Saved the GameObject index
							        break;
						        case 2:
							        isCheckingCards = true;
							        if (firstCardValue == card[i].GetComponent<MemoryCard>().getIndex()) // Pair found
							        {
								        checkForPairs = false; // pause control
								        correct += 1; // Number of correct guesses

								        // Removal waits one second so the player can see the
								        // matched pair. The coroutine turns pair checking back on.
								        StartCoroutine(DestroyShownCards(firstCardSlot, i, 1));

								        AddScore(50);
								        audio1.PlayOneShot(correctClip, 1);
							        }
							        else // the cards are not the same
							        {
								        checkForPairs = false; // pause control
								        incorrect += 1; // Number of wrong guesses

								        StartCoroutine(HideTwoCards(firstCardSlot, i, 1));
								        audio1.PlayOneShot(incorrectClip, 1);
							        }
							        break;
					        }
				        }
			        }
			        else
			        {
				        numberOfCardsInGame -= 1;
			        }
		        }
	        }


	        // Board cleared: a bonus is added, input is frozen, the next level is set up and the
	        // cards are dealt two seconds later.
	        if (numberOfCardsInGame == 0)
	        { //jogam passa pro próximo level
		        AddScore(100);

		        if (boardCompleteClip != null) audio1.PlayOneShot(boardCompleteClip, 1);

                gameState = 0; // Pause the game
		        checkForPairs = false;

		        cursor.GetComponent<Collider2D>().enabled = false; // disable cursor
                cursor.transform.position = startCursorPosition; // set initial position of cursor

                // Load new cards
                SetLevel();
		        // Invoke looks the method up by its name string, so renaming SetCards silently
		        // stops new boards from loading.
		        Invoke("SetCards", 2); // Load new cards after 2 seconds
	        }
        }
        #endregion


        /*********** Set level ***********/
        // Set values for the current level (pick the tabel, number of cards, etc)
        private void SetLevel ()
        {
            // Clears every slot before a new layout is set, because the previous board may have
            // held more cards.
            DestroyAllCards(); // Garba collector -- destroy the cards

            if (difficulty == Difficulty.Easy)
            {
                numberOfCards = 8;
                PositionEasyCards ();
            }
            else if (difficulty == Difficulty.Medium)
            {
                numberOfCards = 12;
                PositionCards ();
            }
            else // difficulty == hard
            {
                numberOfCards = 16;
                PositionCards ();
            }
        }

        // Set the card positions on table
        void PositionCards ()
        {
            // row 1
            cardPositions [0] = new Vector3 (-0.75f, 0.75f, 0f);
            cardPositions [1] = new Vector3 (-0.25f, 0.75f, 0f);
            cardPositions [2] = new Vector3 (0.25f, 0.75f, 0f);
            cardPositions [3] = new Vector3 (0.75f, 0.75f, 0f);

            // row 2
            cardPositions [4] = new Vector3 (-0.75f, -0.75f, 0f);
            cardPositions [5] = new Vector3 (-0.25f, -0.75f, 0f);
            cardPositions [6] = new Vector3 (0.25f, -0.75f, 0f);
            cardPositions [7] = new Vector3 (0.75f, -0.75f, 0f);

            // row 3 (2 empty)
            cardPositions [8] = new Vector3 (-0.75f, 0.25f, 0f);
            cardPositions [9] = new Vector3 (-0.75f, -0.25f, 0f);
            cardPositions [10] = new Vector3 (0.75f, 0.25f, 0f);
            cardPositions [11] = new Vector3 (0.75f, -0.25f, 0f);

            // row 4 (4)
            cardPositions [12] = new Vector3 (-0.25f, 0.25f, 0f);
            cardPositions [13] = new Vector3 (-0.25f, -0.25f, 0f);
            cardPositions [14] = new Vector3 (0.25f, 0.25f, 0f);
            cardPositions [15] = new Vector3 (0.25f, -0.25f, 0f);
        }


        // Set the card positions on table
        void PositionEasyCards ()
        {
            // row 1 (4 empty)
            cardPositions [0] = new Vector3 (-0.6f, 0.6f, 0f);
            cardPositions [1] = new Vector3 (0f, 0.6f, 0f);
            cardPositions [2] = new Vector3 (0.6f, 0.6f, 0f);
            cardPositions [3] = new Vector3 (-0.6f, 0f, 0f);
            cardPositions [4] = new Vector3 (0.6f, 0f, 0f);
            cardPositions [5] = new Vector3 (-0.6f, -0.6f, 0f);
            cardPositions [6] = new Vector3 (0f, -0.6f, 0f);
            cardPositions [7] = new Vector3 (0.6f, -0.6f, 0f);
            cardPositions [8] = new Vector3 (-0.75f, 0.25f, 0f);
            cardPositions [9] = new Vector3 (0.5f, -0.25f, 0f);
            cardPositions [10] = new Vector3 (0.75f, 0.25f, 0f);
            cardPositions [11] = new Vector3 (0.75f, -0.25f, 0f);
            cardPositions [12] = new Vector3 (-0.25f, 0.25f, 0f);
            cardPositions [13] = new Vector3 (-0.25f, -0.25f, 0f);
            cardPositions [14] = new Vector3 (0.25f, 0.25f, 0f);
            cardPositions [15] = new Vector3 (0.25f, -0.25f, 0f);
        }

        private void SetCards()
        {
            // setting2 of 0 means a random set. Values 1-6 map to fixed sets 0-5, and 7 picks one
            // of sets 6-8.
            if (setting2 == 0)
            {
                sprite_index = Random.Range(0, numberOfSets);
            }
            else
            {
                switch (setting2)
                {
                    case 1:
                        sprite_index = 0;
                        break;
                    case 2:
                        sprite_index = 1;
                        break;
                    case 3:
                        sprite_index = 2;
                        break;
                    case 4:
                        sprite_index = 3;
                        break;
                    case 5:
                        sprite_index = 4;
                        break;
                    case 6:
                        sprite_index = 5;
                        break;
                    case 7:
                        sprite_index = Random.Range(6, 9);
                        break;
                    default:
                        sprite_index = Random.Range(0, numberOfSets);
                        break;
                }
            }

            // Gives a random permutation of 0..numberOfCards-1.
            int[] nonRepeatingNum = NonRepeatingRandomGenerator (numberOfCards, numberOfCards); // x = array with max_num as len, and no_random_number =  with max no of duplicated numbers needed
            for (int i = 0; i < numberOfCards; i++)
            {
                // Folds the upper half of the values onto the lower half, so each value appears
                // exactly twice. Example with 8 cards: 5 becomes 1 and 7 becomes 3, giving pairs
                // 0-3.
                if (nonRepeatingNum[i] > ((numberOfCards / 2) - 1))
                {
                    nonRepeatingNum[i] -= (numberOfCards / 2);
                }
            }
            for (int i = 0; i < numberOfCards; i++)
            { // Pick Cards for the slots in the Table

                // Assigne new object at tabel slots
                card[i] = Instantiate(cardPrefab, cardPositions[i], cardPrefab.transform.rotation, transform);

                // Get sprite
                switch (sprite_index)
                {
                    case 0:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, numberSprites[nonRepeatingNum[i]]);
                        break;
                    case 1:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, colorSprites[nonRepeatingNum[i]]);
                        break;
                    case 2:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, alphabetSprites[nonRepeatingNum[i]]);
                        break;
                    case 3:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, musicSprites[nonRepeatingNum[i]]);
                        break;
                    case 4:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, shapesSprites[nonRepeatingNum[i]]);
                        break;
                    case 5:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, trafficSprites[nonRepeatingNum[i]]);
                        break;
                    case 6:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, carBrands1Sprites[nonRepeatingNum[i]]);
                        break;
                    case 7:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, carBrands2Sprites[nonRepeatingNum[i]]);
                        break;
                    case 8:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, carBrands3Sprites[nonRepeatingNum[i]]);
                        break;
                    default:
                        card[i].GetComponent<MemoryCard>().setSprites(backSprite, numberSprites[nonRepeatingNum[i]]);
                        break;
                }
                
                // The card's index is its pair value. Update compares these values, never the
                // sprites.
                card[i].GetComponent<MemoryCard>().setIndex(nonRepeatingNum[i]);
            }


            gameState = 1; // Card shown (preview), game run is false


            // Preview time grows with difficulty: 4, 5 or 6 seconds.
            if (difficulty == Difficulty.Easy)
            {
                StartCoroutine(HideAllCards(4));
            }
            else if (difficulty == Difficulty.Medium)
            {
                StartCoroutine(HideAllCards(5));
            }
            else // difficulty == hard
            {
                StartCoroutine(HideAllCards(6));
            }
        }

        /// <summary>
        /// i and j are slots in card[]. Either slot may already be destroyed by the time the wait
        /// ends, so each is null-checked.
        /// </summary>
        IEnumerator DestroyShownCards(int i, int j, float delay_time)
        {
	        yield return new WaitForSeconds(delay_time);
	        if (card[i] != null)
		        Destroy(card[i].gameObject);
	        if (card[j] != null)
		        Destroy(card[j].gameObject);


	        checkForPairs = true; // resume control
	        cursor.GetComponent<Collider2D>().enabled = true; // enable cursor
	        isCheckingCards = false;
        }

        /// <summary>
        /// The second wait lets the flip-back finish before input resumes, so a quick reveal cannot
        /// land on a card still turning.
        /// </summary>
        IEnumerator HideTwoCards(int i, int j, float delay_time)
        {
	        yield return new WaitForSeconds(delay_time);

	        if (card[i] != null)
		        card[i].GetComponent<MemoryCard>().turnCard();
	        if (card[j] != null)
		        card[j].GetComponent<MemoryCard>().turnCard();

	        yield return new WaitForSeconds(1f);

	        checkForPairs = true; // resume control
	        cursor.GetComponent<Collider2D>().enabled = true; // enable cursor
	        isCheckingCards = false;
        }


        // Show cards to memorize
        // delay_time: The time the cards stay open before they are flipped back
        IEnumerator HideAllCards (float delay_time)
        {
            yield return new WaitForSeconds(1);

            // flip open all cards
            for (var i = 0; i < numberOfCards; i++)
            {
                if (card[i] != null)
                {
                    // Only face-down cards are turned, because turnCard toggles the card's side.
                    if (!card[i].GetComponent<MemoryCard>().isShowed())
                        card[i].GetComponent<MemoryCard>().turnCard();
                }
            }

            // Start timmer
            yield return new WaitForSeconds(delay_time);

            // Flip all cards back
            for (var i = 0; i < numberOfCards; i++)
            {
                if (card[i] != null)
                {
                    if (card[i].GetComponent<MemoryCard>().isShowed())
                        card[i].GetComponent<MemoryCard>().turnCard();
                }
            }

            yield return new WaitForSeconds(1);

            checkForPairs = true; // resume control
            gameState = 2; // running = true
            cursor.GetComponent<Collider2D>().enabled = true; // enable cursor
            audio1.PlayOneShot(startClip, 1);
        }

        /*********** Distroy all cards ***********/
        void DestroyAllCards ()
        {
            // Walks all 16 slots rather than numberOfCards, since numberOfCards may already hold
            // the new level's smaller count.
            for (int i = 0; i < numberOfAllCards; i++)
            {
                if (card[i] != null)
                {
                    Destroy(card[i].gameObject);
                }
            }
        }
		
	    public void PlayCardTurnSound()
	    {
		    if (cardTurnClip != null) 
				audio1.PlayOneShot(cardTurnClip, 1);
		}

        /*********** Number Generation ***********/
        // x = array with max_num as len, and no_random_number =  with max no of duplicated numbers needed
        private int[] NonRepeatingRandomGenerator(int maxNumber, int noRandomNumbers)
        {
            int[] arrayMaxNumber;
            int[] arrayMaxRandomNumber;

            // For counts outside 1..maxNumber the result is the single-element array {-1}.
            if (noRandomNumbers > 0 && noRandomNumbers <= maxNumber)
            {
                int randomIndex;
                arrayMaxNumber = new int[maxNumber];
                arrayMaxRandomNumber = new int[noRandomNumbers];

                //create an array filled with values from 0 to amountOfNumbers
                for (int i = 0; i < maxNumber; i++)
                {
                    arrayMaxNumber[i] = i;
                }

                int count = 0;

                //loop amoutOfNumbers
                for (int i = (maxNumber - 1); i >= 0; i--)
                {
                    //generate a random number between 0 and i
                    randomIndex = Mathf.RoundToInt(Random.Range(0.0f, 1.0f) * i);

                    //store random number in the array
                    arrayMaxRandomNumber[count] = arrayMaxNumber[randomIndex];

                    //store value of array at index i at index random number generated
                    arrayMaxNumber[randomIndex] = arrayMaxNumber[i];

                    //increment counter
                    count++;

                    // Stops once noRandomNumbers values have been drawn. With equal arguments this
                    // is a full shuffle.
                    if (count > (noRandomNumbers - 1))
                        break;
                }
            }
            else
            {
                arrayMaxRandomNumber = new int[1];
                arrayMaxRandomNumber[0] = -1;
            }

            return arrayMaxRandomNumber;
        }
    }
}
