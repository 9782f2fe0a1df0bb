/*
 * Runs a find-the-piece puzzle: a photo from the chosen category is shown with one square area
 * covered by a blank overlay, and answer tiles show square patches of the same photo, one of them
 * the covered piece. Awake picks the category list and shuffles its order. Start clears the scene
 * and builds the first puzzle. Each frame, Update moves the cursor from keyboard or hand input and
 * polls the tiles. When a tile reports an answer, a coroutine plays feedback, lights the
 * backlight, waits, clears everything and calls SetPuzzle for the next photo.
 */
using System.Collections;
using Control;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Games.Puzzle
{
    public class PuzzleMain : AbstractGameController
    {     
        public GameObject cursor;
        public GameObject qImage;
        public GameObject qImageBacklight;

        public GameObject[] answerEasyObjects;
        public GameObject[] answerNormalObjects;
        public GameObject[] answerEasySprites;
        public GameObject[] answerNormalSprites;
        /// <summary>
        /// Slots and patch renderers for the current difficulty, chosen in SetPuzzle; index n in
        /// one pairs with index n in the other.
        /// </summary>
        private GameObject[] answerUse;
        private GameObject[] answerUseSprites;

        [SerializeField] private GameObject _guessHolder;
        private GameObject guess;

        public Sprite[] backlightSprites;
        public Sprite[] blankSprites;

        private int currentIndex;

        public AudioClip correctClip;
        public AudioClip incorrectClip;
        private AudioSource audio1;
        public AudioMixerGroup mainMixerGroup;
        
        private float initScaleAnswer;
        private float initScaleImage;
        private int xPix;
        private int yPix;

        private int correct;
        private int incorrect;

        private bool _keyboardMode;

        private float _gainMultiplier = 1.1f;

        private float _yLimit = 0.6f;

        public bool canScore { get; set; }

        private int numberOfSprites = -1;
        public bool squeezing;
        public bool mustRelease = false;
        /// <summary>
        /// Shuffled order of image indices; currentIndex walks through it, so each image appears
        /// once per pass.
        /// </summary>
        private int[] allIndexes = new int[2];
        /// <summary>
        /// Patch edge lengths in pixels; GUESS_BORDER keeps every patch at least 270 px from the
        /// photo's left and right edges.
        /// </summary>
        private int GUESS_SIZE_EASY = 350;
        private int GUESS_SIZE_NORMAL = 250;
        private int GUESS_BORDER = 270;

        /// <summary>
        /// Pixel size the patch ranges are computed for; the rects built in SetPuzzle lie inside
        /// the texture only if it covers this size.
        /// </summary>
        private int IMAGE_X_SIZE = 1920;
        private int IMAGE_Y_SIZE = 1080;

        private float cursor_max_speed = 3f;
        private float _gainx = 0.2f;
        System.Collections.Generic.List<string> imageSprites;
        string listName;
        

        private void Awake()
        {
            // Read before SetImagePool, because the category depends on setting2.
            difficulty = LocationPointer.scenarioLoader.GetCurrentDifficulty();
            setting2 = LocationPointer.scenarioLoader.GetCurrentSetting2();

            SetImagePool();
            audio1 = GetComponent<AudioSource>();
            if (audio1 == null)
            {
                audio1 = gameObject.AddComponent<AudioSource>();
            }

            audio1.playOnAwake = false;

            if (mainMixerGroup != null)
            {
                audio1.outputAudioMixerGroup = mainMixerGroup;
            }
            else
            {
                Debug.LogWarning("Main Mixer Group not assigned in the PuzzleMain Inspector.", this);
            }
        }

        private void SetImagePool()
        {
            // setting2 picks the category: listName is the Resources subfolder and imageSprites
            // the file names within it.
            switch(setting2){
                case 0:
                    listName = "Food_1080/";
                    imageSprites = LocationPointer.resourceLoader.FoodImages;
                break;
                case 1:
                    listName = "Places_1080/";
                    imageSprites = LocationPointer.resourceLoader.PlacesImages;
                    break;
                case 2:
                    listName = "Machines_1080/";
                    imageSprites = LocationPointer.resourceLoader.MachineImages;
                break;
                case 3:
                    listName = "Nature_1080/";
                    imageSprites = LocationPointer.resourceLoader.NatureImages;
                break;
                case 4:
                    listName = "People_1080/";
                    imageSprites = LocationPointer.resourceLoader.PeopleImages;
                break;
                case 5:
                    listName = "Sports_1080/";
                    imageSprites = LocationPointer.resourceLoader.SportsImages;
                break;
                default:
                    Debug.LogError(setting2 + " is not a correct value.");
                break;
            }
            
            // Initial scales are captured once; ClearAnswers and SetPuzzle reset tiles back to
            // them.
            initScaleAnswer = answerNormalObjects[0].transform.localScale.x;
            initScaleImage = qImage.transform.localScale.x;
            
            numberOfSprites = imageSprites.Count;
            
            // Shuffles every image index once; for example, five images might give {3,0,4,1,2}.
            allIndexes = NonRepeatingRandomGenerator(numberOfSprites, numberOfSprites);
            currentIndex = 0;
        }

        private void Start()
        {
            // Start runs after Awake, so the image pool and the initial scales are ready before
            // the first SetPuzzle.
            SetupGameUI();
            ClearAllObjects();
            SetPuzzle();
        }

        private void Update()
        {
            if(_keyboardMode){
                Vector3 newKeyboardPos;
                // easy difficulty only has side to side movement
                if(difficulty == Difficulty.Easy){
                    // The target is the position plus axis times _gainx, 0.2 units for a full
                    // press, and MoveTowards caps each move at 3 × deltaTime, 0.05 units at 60
                    // fps.
                    newKeyboardPos = cursor.transform.position + new Vector3 (InputHelper.GetAxis("Horizontal"), 0, 0) * _gainx;
                }else{
                    newKeyboardPos = cursor.transform.position + new Vector3 (InputHelper.GetAxis("Horizontal"), InputHelper.GetAxis("Vertical"), 0) * _gainx;
                }
                float max_keyboard_step = cursor_max_speed * Time.deltaTime;
                cursor.transform.position = Vector3.MoveTowards(cursor.transform.position, newKeyboardPos, max_keyboard_step);
                // Holding x counts as squeezing in keyboard mode.
                squeezing = InputHelper.GetKey((KeyCode)'x');
            }else{
                // Hand position is scaled by 1.1 and only y is clamped: a filtered y of 0.7
                // becomes 0.77 and then 0.6, while x is unbounded.
                float x = LocationPointer.handMovementScript.filteredPosition.x * _gainMultiplier;
                float y = LocationPointer.handMovementScript.filteredPosition.y * _gainMultiplier;
                if (y > _yLimit)
                {
                    y = _yLimit;
                }
                else if (y < -_yLimit)
                {
                    y = -_yLimit;
                }

                cursor.transform.position = new Vector3(x, y, 0);
                squeezing = LocationPointer.handMovementScript.isForcePressed;
            }
            // Once set, mustRelease stays true until the squeeze is let go.
            if (!squeezing)
            {
                mustRelease = false;
            }

            GuessPuzzle();
        }

        private void GuessPuzzle()
        {
            // The first tile that reports an answer decides the round and the loop breaks, so each
            // call scores at most one answer.
            for (int i = 0; i < answerUse.Length; i++)
            {
                PuzzleAnswer script = answerUse[i].GetComponent<PuzzleAnswer>();
                if (script.getAnsweredStatus())
                {
                    canScore = false;
                    // Index 1 marks the tile holding the real piece, set in SetPuzzle; all other
                    // tiles carry -1.
                    if (script.getIndex() == 1)
                    {
                        correct = correct + 1;
                        AddScore(65);
                        // StartCoroutine runs CorrectAnswer up to its first yield at once, so
                        // ClearAnswers has already deactivated and reset the tiles.
                        StartCoroutine(CorrectAnswer());
                        break;
                    }

                    script.SetWrongColor();
                    incorrect = incorrect + 1;
                    StartCoroutine(IncorrectAnswer());
                    break;
                }
            }
        }

        IEnumerator CorrectAnswer()
        {
            if (correctClip != null)
            {
                audio1.PlayOneShot(correctClip);
            }
            
            float perc = 100f * correct / (correct + incorrect);

            if (guess != null)
            {
                // Removing the overlay uncovers the matching area of the photo; IncorrectAnswer
                // leaves the overlay in place.
                Destroy(guess.gameObject);
            }
            
            qImageBacklight.GetComponent<SpriteRenderer>().sprite = backlightSprites[0];
            qImageBacklight.SetActive(true);
            
            ClearAnswers();
            // Feedback stays 2 s, then a 0.7 s empty pause before the next puzzle; the incorrect
            // path waits 3 s instead.
            yield return new WaitForSeconds(2);

            ClearAllObjects();
            yield return new WaitForSeconds(0.7f);

            SetPuzzle();
        }

        IEnumerator IncorrectAnswer()
        {
            if (incorrectClip != null)
            {
                audio1.PlayOneShot(incorrectClip);
            }
            
            float perc = 100f * correct / (correct + incorrect);
            
            qImageBacklight.GetComponent<SpriteRenderer>().sprite = backlightSprites[1];
            qImageBacklight.SetActive(true);
            
            ClearAnswers();
            yield return new WaitForSeconds(3);

            ClearAllObjects();
            yield return new WaitForSeconds(0.7f);

            SetPuzzle();
        }

        private void ClearAllObjects()
        {
            ClearAnswers();
            if (guess != null)
            {
                Destroy(guess.gameObject);
            }
            
            qImageBacklight.SetActive(false);
            qImage.SetActive(false);
        }

        private void ClearAnswers()
        {
            foreach (var answer in answerEasyObjects)
            {
                answer.SetActive(false);
                answer.transform.localScale = new Vector3(initScaleAnswer, initScaleAnswer, initScaleAnswer);
                answer.GetComponent<PuzzleAnswer>().Reset();
            }

            foreach (var answer in answerNormalObjects)
            {
                answer.SetActive(false);
                answer.transform.localScale = new Vector3(initScaleAnswer, initScaleAnswer, initScaleAnswer);
                answer.GetComponent<PuzzleAnswer>().Reset();
            }

            foreach (var answer in answerEasySprites)
            {
                answer.SetActive(false);
            }

            foreach (var answer in answerNormalSprites)
            {
                answer.SetActive(false);
            }
        }

        private void SetPuzzle()
        {
            int GUESS_SIZE;
            // LR, 0 or 1, chooses which half of the photo the correct patch comes from in Easy and
            // Medium.
            int LR = UnityEngine.Random.Range(0, 2);
            
            if (guess != null)
            {
                Destroy(guess.gameObject);
            }
            
            if (difficulty == Difficulty.Easy)
            {
                GUESS_SIZE = GUESS_SIZE_EASY;
                answerUse = answerEasyObjects;
                answerUseSprites = answerEasySprites;
            }
            else if (difficulty == Difficulty.Medium)
            {
                GUESS_SIZE = GUESS_SIZE_NORMAL;
                // Medium uses four slots, the normal objects and sprites at indices 2 to 5.
                answerUse = new GameObject[4];
                answerUseSprites = new GameObject[4];
                
                for (int i = 0; i < 4; i++)
                {
                    answerUse[i] = answerNormalObjects[i + 2];
                    answerUseSprites[i] = answerNormalSprites[i + 2];
                }
            }
            else
            {
                GUESS_SIZE = GUESS_SIZE_NORMAL;
                answerUse = answerNormalObjects;
                answerUseSprites = answerNormalSprites;
            }
            
            // Once every image in the order has been used, a new order is drawn.
            if (numberOfSprites < 0 || currentIndex >= numberOfSprites)
            {
                allIndexes = NonRepeatingRandomGenerator(numberOfSprites, numberOfSprites);
                currentIndex = 0;
            }

            SpriteRenderer qImageSprite = qImage.GetComponent<SpriteRenderer>();
            qImageSprite.sprite = Resources.Load<Sprite>("Images/MivanixPhotos/" + listName + imageSprites[allIndexes[currentIndex]]);
            qImage.SetActive(true);
            
            // Shuffling slot order puts the correct patch, drawn at i == 0, in a random slot.
            int[] side_images = NonRepeatingRandomGenerator(answerUseSprites.Length, answerUseSprites.Length);
            
            for (int i = 0; i < answerUseSprites.Length; i++)
            {
                if (difficulty == Difficulty.Easy || difficulty == Difficulty.Medium)
                {
                    // Patches 0 and 3 come from one half and the rest from the other. For Easy the
                    // offset is below 960 − 350 − 270 = 340, so a left x runs 270 to 609 and the
                    // patch ends by pixel 959, while a right x runs 960 to 1299.
                    if (i == 0 || i == 3)
                    {
                        if (LR == 0)
                        {
                            xPix = GUESS_BORDER + NonRepeatingRandomGenerator((IMAGE_X_SIZE / 2) - GUESS_SIZE - GUESS_BORDER, 1)[0];
                        }
                        else
                        {
                            xPix = IMAGE_X_SIZE / 2 + NonRepeatingRandomGenerator((IMAGE_X_SIZE / 2) - GUESS_SIZE - GUESS_BORDER, 1)[0];
                        }
                    }
                    else
                    {
                        if (LR == 0)
                        {
                            xPix = IMAGE_X_SIZE / 2 + NonRepeatingRandomGenerator((IMAGE_X_SIZE / 2) - GUESS_SIZE - GUESS_BORDER, 1)[0];
                        }
                        else
                        {
                            xPix = GUESS_BORDER + NonRepeatingRandomGenerator((IMAGE_X_SIZE / 2) - GUESS_SIZE - GUESS_BORDER, 1)[0];
                        }
                    }
                }
                else
                {
                    // Hard draws x from the whole width: 270 plus an offset below 1920 − 250 − 540
                    // = 1130, so the patch lies within pixels 270 to 1649.
                    xPix = GUESS_BORDER + NonRepeatingRandomGenerator(IMAGE_X_SIZE - GUESS_SIZE - (2 * GUESS_BORDER), 1)[0];
                }

                // The y offset is below 1080 minus the patch size, keeping the square inside the
                // height; Sprite.Create measures the rect from the texture's bottom-left corner.
                yPix = NonRepeatingRandomGenerator(IMAGE_Y_SIZE - GUESS_SIZE, 1)[0];
                Sprite sprite2 = Sprite.Create(qImageSprite.sprite.texture, new Rect(xPix, yPix, GUESS_SIZE, GUESS_SIZE), new Vector2(0.5f, 0.5f), 100);

                answerUseSprites[side_images[i]].GetComponent<SpriteRenderer>().sprite = sprite2;
                answerUseSprites[side_images[i]].transform.localScale = new Vector3(initScaleImage, initScaleImage, initScaleImage);
                // Every slot is marked wrong first, and only the i == 0 slot is then set to 1.
                answerUse[side_images[i]].GetComponent<PuzzleAnswer>().setIndex(-1);

                if (i == 0)
                {
                    // The overlay is rebuilt for each puzzle under _guessHolder; sortingOrder 5
                    // draws it above lower orders on the same sorting layer.
                    guess = new GameObject("Guess");
                    guess.transform.SetParent(_guessHolder.transform);
                    SpriteRenderer temp = guess.AddComponent<SpriteRenderer>();

                    if (difficulty == Difficulty.Easy)
                    {
                        temp.sprite = blankSprites[0];
                    }
                    else
                    {
                        temp.sprite = blankSprites[1];
                    }

                    temp.sortingOrder = 5;
                    guess.transform.localScale = new Vector3(initScaleImage, initScaleImage, initScaleImage);
                    // Maps the patch corner from pixels to world units, x 0–1920 onto −0.96 to
                    // 0.96 and y 0–1080 onto −0.54 to 0.54; xPix 270 gives (0.28 − 1) × 0.96 ≈
                    // −0.69.
                    guess.transform.position = new Vector3((xPix / (IMAGE_X_SIZE * 0.5f) - 1) * 0.96f, (yPix / (IMAGE_Y_SIZE * 0.5f) - 1) * 0.54f, 0);
                    
                    answerUse[side_images[i]].GetComponent<PuzzleAnswer>().setIndex(1);
                }

                answerUseSprites[side_images[i]].SetActive(true);
                answerUse[side_images[i]].SetActive(true);
            }

            // Moves to the next shuffled image and turns scoring back on after GuessPuzzle turned
            // it off.
            currentIndex++;
            canScore = true;
        }

        /// <summary>
        /// Partial Fisher–Yates shuffle that returns noRandomNumbers distinct values from 0 to
        /// maxNumber − 1. It returns the single value -1 when the count is zero or less, or above
        /// maxNumber.
        /// </summary>
        int[] NonRepeatingRandomGenerator(int maxNumber, int noRandomNumbers)
        {
            int[] ranArray;
            if (noRandomNumbers > 0 && noRandomNumbers <= maxNumber)
            {
                int[] copyArray = new int[maxNumber];
                ranArray = new int[noRandomNumbers];

                for (int i = 0; i < maxNumber; i++)
                {
                    copyArray[i] = i;
                }

                int k = 0;
                for (int j = maxNumber - 1; j >= 0; j--)
                {
                    // pos falls in 0 to j, and the value taken is overwritten with copyArray[j] so
                    // it cannot repeat. Example with maxNumber 3: pos 1 takes 1 from {0,1,2}, pos
                    // 0 then takes 0, and 2 is taken last, giving {1,0,2}.
                    int pos = Mathf.RoundToInt(UnityEngine.Random.Range(0f, 1f) * j);
                    ranArray[k] = copyArray[pos];
                    copyArray[pos] = copyArray[j];
                    k++;
                    // Stops early once enough values are drawn; a count of 1 returns one random
                    // index below maxNumber.
                    if (k == noRandomNumbers)
                    {
                        break;
                    }
                }
            }
            else
            {
                ranArray = new int[1];
                ranArray[0] = -1;
            }

            return ranArray;
        }
    }
}
