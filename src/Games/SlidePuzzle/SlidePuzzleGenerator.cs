/*
 * Builds and runs a sliding-tile puzzle: a picture is cut into 4, 9 or 16 tiles according to
 * difficulty, shown for a moment, then scrambled by random legal moves of a blank tile. Update
 * works as a state machine: NoPuzzle starts the SetPuzzle coroutine, and PuzzleReady polls the
 * tiles for moves, awards 20 points to each cell first found holding its own tile and 100 points
 * when every cell does. The array matrix records which tile number sits in each grid cell, with
 * tile 0 as the blank, and index_matrix holds the solved order. Shuffle, MovePuzzle and
 * SetCollisions each find the blank by scanning matrix for 0, so matrix must always hold exactly
 * one 0. After a solve or reset the tiles are destroyed and the next picture in a shuffled order
 * is used.
 */
using System.Collections;
using Control;
using UnityEngine;
using Random = System.Random;

namespace Games.SlidePuzzle
{
    public class SlidePuzzleGenerator : AbstractGameController
    {
        /// <summary>
        /// Length of both picture lists and of their index orders; when current_index reaches it,
        /// SetPuzzle wraps to 0 and draws new orders.
        /// </summary>
        private static int noOfEasySprites = 34;
        public Sprite[] easySprites = new Sprite[noOfEasySprites];
        private static int noOfHardSprites = 34;
        public Sprite[] hardSprites = new Sprite[noOfHardSprites];
        /// <summary>
        /// Orders of picture indices drawn by NonRepeatingRandomGenerator whenever current_index is
        /// 0; current_index steps through them one picture per puzzle.
        /// </summary>
        private int[] easy_indexes = new int[noOfEasySprites];
        private int[] hard_indexes = new int[noOfHardSprites];

        public GameObject qImage;
        public Sprite backSprite;
        private Sprite currentSprite;
        private int current_index;
        /// <summary>
        /// Overwritten in Start with the preview image's x scale, then applied to all three axes of
        /// every tile.
        /// </summary>
        private float initScale = 0.208f;

        /// <summary>
        /// Tile sizes in source pixels for a 960 by 720 picture: 480 by 360 for 2 by 2, 320 by 240
        /// for 3 by 3, and 240 by 180 for 4 by 4.
        /// </summary>
        private static int PUZZLE2_X_SIZE = 960 / 2;
        private static int PUZZLE2_Y_SIZE = 720 / 2;

        private static int PUZZLE3_X_SIZE = 960 / 3;
        private static int PUZZLE3_Y_SIZE = 720 / 3;

        private static int PUZZLE4_X_SIZE = 960 / 4;
        private static int PUZZLE4_Y_SIZE = 720 / 4;

        /// <summary>
        /// Size of the tile currently being cut, overwritten by SetPuzzle; it also shifts every
        /// tile position by size/960, e.g. 320/960 ≈ 0.333 on x and 240/960 = 0.25 on y for 3 by 3.
        /// </summary>
        private static int puzzle_x_size = 320; // (tamaño en píxeles)
        private static int puzzle_y_size = 240; // (tamaño en píxeles)

        /// <summary>
        /// Tile counts per grid: the 4 count is used for Easy, 9 for Medium and any other
        /// difficulty, and 16 for Hard.
        /// </summary>
        private static int NO_SIMPLE_PUZZLE = 4;
        private static int NO_EASY_PUZZLE = 9;
        private static int NO_HARD_PUZZLE = 16;
        private int number_of_puzzle = 9;


        public GameObject puzzle2prefab;
        public GameObject puzzle3prefab;
        public GameObject puzzle4prefab;
        /// <summary>
        /// Tile objects indexed by tile number, not by cell; matrix[cell] gives the index into this
        /// array.
        /// </summary>
        public GameObject[] puzzles = new GameObject[NO_EASY_PUZZLE];

        private SlidePuzzleState _gameState;
        /// <summary>
        /// Cell centres in world units, row by row from the top-left; entry i belongs to cell i and
        /// is shifted by tile size/960 when a tile is placed.
        /// </summary>
        private float[] SIMPLE_X_POSITIONS = new[] { -12.0f / 24, 12.0f / 24, -12.0f / 24, 12.0f / 24 };
        private float[] SIMPLE_Y_POSITIONS = new[] { 9.0f / 24, 9.0f / 24, -9.0f / 24, -9.0f / 24 };
        private float[] EASY_X_POSITIONS = new[] { -0.665f, 0, 0.665f, -0.665f, 0, 0.665f, -0.665f, 0, 0.665f };
        private float[] EASY_Y_POSITIONS = new[] { 3.0f / 6, 3.0f / 6, 3.0f / 6, 0, 0, 0, -3.0f / 6, -3.0f / 6, -3.0f / 6 };
        private float[] HARD_X_POSITIONS = new[] { -3.0f / 4, -1.0f / 4, 1.0f / 4, 3.0f / 4, -3.0f / 4, -1.0f / 4, 1.0f / 4, 3.0f / 4, -3.0f / 4, -1.0f / 4, 1.0f / 4, 3.0f / 4, -3.0f / 4, -1.0f / 4, 1.0f / 4, 3.0f / 4 };
        private float[] HARD_Y_POSITIONS = new[] { 9.0f / 16, 9.0f / 16, 9.0f / 16, 9.0f / 16, 3.0f / 16, 3.0f / 16, 3.0f / 16, 3.0f / 16, -3.0f / 16, -3.0f / 16, -3.0f / 16, -3.0f / 16, -9.0f / 16, -9.0f / 16, -9.0f / 16, -9.0f / 16 };
        private float[] x_positions;
        private float[] y_positions;

        /// <summary>
        /// Pixel origin of each cell's slice, row by row from the top; top rows carry the largest y
        /// because texture rectangles are measured from the bottom-left. Example: 3 by 3 cell 4
        /// starts at (320, 240).
        /// </summary>
        private int[] SIMPLE_X_PIX = new[] { 0, PUZZLE2_X_SIZE, 0, PUZZLE2_X_SIZE };
        private int[] SIMPLE_Y_PIX = new[] { PUZZLE2_Y_SIZE, PUZZLE2_Y_SIZE, 0, 0 };
        private int[] EASY_X_PIX = new[] { 0, PUZZLE3_X_SIZE, 2 * PUZZLE3_X_SIZE, 0, PUZZLE3_X_SIZE, 2 * PUZZLE3_X_SIZE, 0, PUZZLE3_X_SIZE, 2 * PUZZLE3_X_SIZE };
        private int[] EASY_Y_PIX = new[] { 2 * PUZZLE3_Y_SIZE, 2 * PUZZLE3_Y_SIZE, 2 * PUZZLE3_Y_SIZE, PUZZLE3_Y_SIZE, PUZZLE3_Y_SIZE, PUZZLE3_Y_SIZE, 0, 0, 0 };
        private int[] HARD_X_PIX = new[] { 0, PUZZLE4_X_SIZE, 2 * PUZZLE4_X_SIZE, 3 * PUZZLE4_X_SIZE, 0, PUZZLE4_X_SIZE, 2 * PUZZLE4_X_SIZE, 3 * PUZZLE4_X_SIZE, 0, PUZZLE4_X_SIZE, 2 * PUZZLE4_X_SIZE, 3 * PUZZLE4_X_SIZE, 0, PUZZLE4_X_SIZE, 2 * PUZZLE4_X_SIZE, 3 * PUZZLE4_X_SIZE };
        private int[] HARD_Y_PIX = new[] { 3 * PUZZLE4_Y_SIZE, 3 * PUZZLE4_Y_SIZE, 3 * PUZZLE4_Y_SIZE, 3 * PUZZLE4_Y_SIZE, 2 * PUZZLE4_Y_SIZE, 2 * PUZZLE4_Y_SIZE, 2 * PUZZLE4_Y_SIZE, 2 * PUZZLE4_Y_SIZE, PUZZLE4_Y_SIZE, PUZZLE4_Y_SIZE, PUZZLE4_Y_SIZE, PUZZLE4_Y_SIZE, 0, 0, 0, 0 };

        private int[] x_pix;
        private int[] y_pix;
        /// <summary>
        /// Current layout: matrix[cell] is the tile number in that cell, 0 being the blank. The
        /// puzzle is solved when it equals index_matrix in every cell.
        /// </summary>
        private int[] matrix = { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        private int[] index_matrix = { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
        /// <summary>
        /// Marks cells that have already earned their 20 points, so a tile that leaves its cell and
        /// comes back scores nothing more; it is only rebuilt in SetPuzzle.
        /// </summary>
        private bool[] scoring_matrix = { false, false, false, false, false, false, false, false, false };

        /// <summary>
        /// When set, Update starts ResetPuzzle once and clears the flag in the same frame.
        /// </summary>
        private bool resetPuzzle;
        
        public AudioClip correctClip;
        public AudioClip moveClip;
        public UnityEngine.Audio.AudioMixerGroup mainMixerGroup;

        private AudioSource audioSource;

        //METHOD THAT RUN AT FRIST TIME
        private void Awake()
        {
            // Difficulty is read once here; every puzzle built later by SetPuzzle uses the stored
            // value.
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            
            audioSource = GetComponent<AudioSource>();
            // Reuses an AudioSource on this object if present, otherwise adds one; playOnAwake is
            // off so it stays silent until a clip is played with PlayOneShot.
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;

            if (mainMixerGroup != null)
            {
                audioSource.outputAudioMixerGroup = mainMixerGroup;
            }
            else
            {
                Debug.LogWarning("Main Mixer Group not assigned in the SlidePuzzleGenerator Inspector.", this);
            }
        }

        //METHOD CALLED AFTER THE AWAKE AND BEFORE THE FIRST UPDATE
        private void Start()
        {
            SetupGameUI();

            // Tiles later copy this x scale on all three axes, and the preview stays hidden until
            // SetPuzzle shows it.
            initScale = qImage.transform.localScale.x;
            qImage.SetActive(false);
        }

        //METHOD CALLED ONCE PER FRAME
        private void Update()
        {
            // SetPuzzle changes the state to PuzzleBeingSetup before its first yield, and
            // StartCoroutine runs it up to that point at once, so only one setup starts.
            if (_gameState == SlidePuzzleState.NoPuzzle)
            {
                StartCoroutine(SetPuzzle());
            }
            else if (_gameState == SlidePuzzleState.PuzzleReady)
            {
                StartGuessPuzzleCode();

                // om is the sum of squared differences between layout and solved order, 0 only
                // when every cell holds its own tile. Example: tiles 2 and 5 swapped give (5-2)² +
                // (2-5)² = 18.
                int om = 0;
                for (int i = 0; i < number_of_puzzle; i++)
                {
                    om = om + (matrix[i] - index_matrix[i]) * (matrix[i] - index_matrix[i]);
                }

                if (om == 0) //PUZZLE SOLVED
                {
                    // SolvedPuzzle leaves PuzzleReady before its first yield, so the next frame
                    // does not start it a second time.
                    StartCoroutine(SolvedPuzzle());
                }
                else //CHECK FOR POINTS
                {
                    // Each cell first seen holding its own tile earns 20 points once; the blank
                    // counts too when it is back in cell 0.
                    for (int i = 0; i < matrix.Length; i++)
                    {
                        if (matrix[i] == index_matrix[i] && !scoring_matrix[i])
                        {
                            scoring_matrix[i] = true;
                            AddScore(20);
                        }
                    }
                }
            }

            if (resetPuzzle)
            {
                StartCoroutine(ResetPuzzle());
                resetPuzzle = false;
            }
        }

        //CHECK IF THE USER HAS MOVE ONE OF THE POSEBLE PUZZLES
        private void StartGuessPuzzleCode()
        {
            // Tile number i is looked up by scanning matrix for the cell j that holds it, because
            // MovePuzzle works by cell. All tiles are disabled before the move, and MovePuzzle
            // then enables only the new neighbours of the blank.
            for (int i = 0; i < number_of_puzzle; i++)
            {
                if (puzzles[i].GetComponent<Puzzle>().getAnsweredStatus())
                {
                    for (int j = 0; j < number_of_puzzle; j++)
                    {
                        if (matrix[j] == i)
                        {
                            DisableCollisions();
                            MovePuzzle(j);
                            break;
                        }
                    }
                }
            }
        }

        //SET THE FULL PUZZLE UP (IMAGE AND PUZZLES)
        private IEnumerator SetPuzzle()
        {
            _gameState = SlidePuzzleState.PuzzleBeingSetup;
            matrix = new int[1];
            index_matrix = new int[1];

            //DECIDE THE PUZZLE SIZE
            if (difficulty == Difficulty.Easy)
            {
                matrix = new[] { 0, 1, 2, 3 };
                index_matrix = new[] { 0, 1, 2, 3 };
                scoring_matrix = new[]
                    { false, false, false, false };
                number_of_puzzle = NO_SIMPLE_PUZZLE;
                x_pix = SIMPLE_X_PIX;
                y_pix = SIMPLE_Y_PIX;
                puzzle_x_size = PUZZLE2_X_SIZE;
                puzzle_y_size = PUZZLE2_Y_SIZE;
                x_positions = SIMPLE_X_POSITIONS;
                y_positions = SIMPLE_Y_POSITIONS;
            }
            else if (difficulty == Difficulty.Medium)
            {
                matrix = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
                index_matrix = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
                scoring_matrix = new[] { false, false, false, false, false, false, false, false, false };
                number_of_puzzle = NO_EASY_PUZZLE;
                x_pix = EASY_X_PIX;
                y_pix = EASY_Y_PIX;
                puzzle_x_size = PUZZLE3_X_SIZE;
                puzzle_y_size = PUZZLE3_Y_SIZE;
                x_positions = EASY_X_POSITIONS;
                y_positions = EASY_Y_POSITIONS;
            }
            else if (difficulty == Difficulty.Hard)
            {
                matrix = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
                index_matrix = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };
                scoring_matrix = new[]
                {
                    false, false, false, false, false, false, false, false, false, false, false, false, false,
                    false,
                    false, false
                };
                number_of_puzzle = NO_HARD_PUZZLE;
                x_pix = HARD_X_PIX;
                y_pix = HARD_Y_PIX;
                puzzle_x_size = PUZZLE4_X_SIZE;
                puzzle_y_size = PUZZLE4_Y_SIZE;
                x_positions = HARD_X_POSITIONS;
                y_positions = HARD_Y_POSITIONS;
            }
            else
            {
                matrix = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
                index_matrix = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
                scoring_matrix = new[] { false, false, false, false, false, false, false, false, false };
                number_of_puzzle = NO_EASY_PUZZLE;
                x_pix = EASY_X_PIX;
                y_pix = EASY_Y_PIX;
                puzzle_x_size = PUZZLE3_X_SIZE;
                puzzle_y_size = PUZZLE3_Y_SIZE;
                x_positions = EASY_X_POSITIONS;
                y_positions = EASY_Y_POSITIONS;
            }

            qImage.SetActive(false);

            //SPLIT THE FULL IMAGE BETWEEN THE PUZZLES
            puzzles = new GameObject[number_of_puzzle];
            var sprites = new Sprite[number_of_puzzle];
            var spriteImage = qImage.GetComponent<SpriteRenderer>();

            //to select a random sprite
            if (current_index == noOfEasySprites)
            {
                current_index = 0;
            }

            if (current_index == 0)
            {
                easy_indexes =
                    EllevikMathf.NonRepeatingRandomGenerator(noOfEasySprites, noOfEasySprites);
                hard_indexes =
                    EllevikMathf.NonRepeatingRandomGenerator(noOfHardSprites, noOfHardSprites);
            }


            // Easy takes its picture from the easy list; Medium, Hard and any other difficulty
            // take it from the hard list, both through current_index.
            if (difficulty == Difficulty.Easy)
            {
                currentSprite = easySprites[easy_indexes[current_index]];
            }
            else
            {
                currentSprite = hardSprites[hard_indexes[current_index]];
            }

            spriteImage.sprite = currentSprite;

            for (int i = 0; i < number_of_puzzle; i++)
            {
                // Each tile gets the slice of the picture's texture at its cell's pixel origin,
                // with pivot (0, 0) at the sprite's bottom-left. Example: 3 by 3 tile 4 uses rect
                // (320, 240, 320, 240) and is placed at (0 - 0.333, 0 - 0.25).
                sprites[i] = Sprite.Create(spriteImage.sprite.texture, new Rect(x_pix[i], y_pix[i], puzzle_x_size, puzzle_y_size), new Vector2(0f, 0f));
                // The prefab matches the grid size; any other count uses the 3 by 3 prefab.
                switch (number_of_puzzle)
                {
                    case 4:
                        puzzles[i] = Instantiate(puzzle2prefab,
                                                       new Vector3(x_positions[i] - puzzle_x_size / 960.0f,
                                                                   y_positions[i] - puzzle_y_size / 960.0f,
                                                                   0.0f),
                                                       puzzle2prefab.transform.rotation,
                                                       transform);
                        break;
                    case 9:
                        puzzles[i] = Instantiate(puzzle3prefab,
                                                       new Vector3(x_positions[i] - puzzle_x_size / 960.0f,
                                                                   y_positions[i] - puzzle_y_size / 960.0f,
                                                                   0.0f),
                                                       puzzle3prefab.transform.rotation,
                                                       transform);
                        break;
                    case 16:
                        puzzles[i] = Instantiate(puzzle4prefab,
                                                       new Vector3(x_positions[i] - puzzle_x_size / 960.0f,
                                                                   y_positions[i] - puzzle_y_size / 960.0f,
                                                                   0.0f),
                                                       puzzle4prefab.transform.rotation,
                                                       transform);
                        break;
                    default:
                        puzzles[i] = Instantiate(puzzle3prefab,
                                                       new Vector3(x_positions[i] - puzzle_x_size / 960.0f,
                                                                   y_positions[i] - puzzle_y_size / 960.0f,
                                                                   0.0f),
                                                       puzzle3prefab.transform.rotation,
                                                       transform);
                        break;
                }

                // SetNumber receives i + 1, one more than the tile's number in matrix.
                puzzles[i].GetComponent<Puzzle>().SetNumber(i + 1);
                puzzles[i].AddComponent<SpriteRenderer>().sprite = sprites[i];
                // Tile 0 is the blank: it is moved to (-5, -5, 0), and Shuffle and MovePuzzle
                // never reposition it, as they only move the tile from the neighbour cell swapped
                // with the blank.
                if (i == 0)
                {
                    puzzles[i].transform.position = new Vector3(-5, -5, 0);
                }

                puzzles[i].transform.localScale = new Vector3(initScale, initScale, initScale);
            }

            qImage.SetActive(true);

            // Wait before hiding the image
            yield return new WaitForSeconds(2.5f);

            spriteImage.sprite = backSprite;

            // 51 random moves of the blank into a neighbouring cell; since each is a legal slide,
            // the scrambled layout can always be solved by sliding back.
            for (int i = 0; i < 51; i++) //51 PUZZLE "BLIND" MOVEMENTS
            {
                Shuffle();
            }

            // Only the tiles next to the blank become clickable for the first move.
            SetCollisions(); //MAKE POSIBLE TO CLICK THE HIGHLIGHT POSIBLE NEXT MOVEMENTS

            // Cells that still hold their own tile after shuffling are marked as scored, so they
            // earn nothing for starting in place.
            for (int i = 0; i < matrix.Length; i++)
            {
                scoring_matrix[i] = matrix[i] == index_matrix[i] ? true : false;
            }

            _gameState = SlidePuzzleState.PuzzleReady;
        }

        /// <summary>
        /// Finds the blank cell, picks one of its grid neighbours at random, moves that neighbour's
        /// tile object onto the blank cell's position and swaps the two matrix entries. Example 3
        /// by 3 with the blank in cell 4: neighbours are 1, 3, 5 and 7; if 7 is picked, its tile
        /// goes to cell 4 and cell 7 becomes the blank.
        /// </summary>
        private void Shuffle() //AUTOMATICALLY SHUFFLE THE PUZZLES
        {
            int position = 0;

            for (int i = 0; i < number_of_puzzle; i++)
            {
                if (matrix[i] == 0)
                {
                    position = i;
                }
            }

            // Neighbour lists hold the cells one row above or below (index ± width) and one column
            // left or right, in ascending order.
            int[] poss_index = new int[2];
            if (number_of_puzzle == NO_SIMPLE_PUZZLE)
            {
                switch (position)
                {
                    case 0:
                        poss_index = new[] { 1, 2 };
                        break;
                    case 1:
                        poss_index = new[] { 0, 3 };
                        break;
                    case 2:
                        poss_index = new[] { 0, 3 };
                        break;
                    case 3:
                        poss_index = new[] { 1, 2 };
                        break;
                }
            }
            else if (number_of_puzzle == NO_EASY_PUZZLE)
            {
                switch (position)
                {
                    case 0:
                        poss_index = new[] { 1, 3 };
                        break;
                    case 1:
                        poss_index = new[] { 0, 2, 4 };
                        break;
                    case 2:
                        poss_index = new[] { 1, 5 };
                        break;
                    case 3:
                        poss_index = new[] { 0, 4, 6 };
                        break;
                    case 4:
                        poss_index = new[] { 1, 3, 5, 7 };
                        break;
                    case 5:
                        poss_index = new[] { 2, 4, 8 };
                        break;
                    case 6:
                        poss_index = new[] { 3, 7 };
                        break;
                    case 7:
                        poss_index = new[] { 4, 6, 8 };
                        break;
                    case 8:
                        poss_index = new[] { 5, 7 };
                        break;
                }
            }
            else if (number_of_puzzle == NO_HARD_PUZZLE)
            {
                switch (position)
                {
                    case 0:
                        poss_index = new[] { 1, 4 };
                        break;
                    case 1:
                        poss_index = new[] { 0, 2, 5 };
                        break;
                    case 2:
                        poss_index = new[] { 1, 3, 6 };
                        break;
                    case 3:
                        poss_index = new[] { 2, 7 };
                        break;
                    case 4:
                        poss_index = new[] { 0, 5, 8 };
                        break;
                    case 5:
                        poss_index = new[] { 1, 4, 6, 9 };
                        break;
                    case 6:
                        poss_index = new[] { 2, 5, 7, 10 };
                        break;
                    case 7:
                        poss_index = new[] { 3, 6, 11 };
                        break;
                    case 8:
                        poss_index = new[] { 4, 9, 12 };
                        break;
                    case 9:
                        poss_index = new[] { 5, 8, 10, 13 };
                        break;
                    case 10:
                        poss_index = new[] { 6, 9, 11, 14 };
                        break;
                    case 11:
                        poss_index = new[] { 7, 10, 15 };
                        break;
                    case 12:
                        poss_index = new[] { 8, 13 };
                        break;
                    case 13:
                        poss_index = new[] { 9, 12, 14 };
                        break;
                    case 14:
                        poss_index = new[] { 10, 13, 15 };
                        break;
                    case 15:
                        poss_index = new[] { 11, 14 };
                        break;
                }
            }

            // The first value of a one-value draw over poss_index.Length picks which listed
            // neighbour slides into the blank.
            int random_pos = poss_index[EllevikMathf.NonRepeatingRandomGenerator(poss_index.Length, 1)[0]];
            puzzles[matrix[random_pos]].transform.position = new Vector3(x_positions[position] - puzzle_x_size / 960.0f,
                y_positions[position] - puzzle_y_size / 960.0f,
                0.0f);
            matrix[position] = matrix[random_pos];
            matrix[random_pos] = 0;
        }

        //MOVE THE PUZZLE THAT HAVE BEEN TRIGGERED
        private void MovePuzzle(int move_index)
        {
            // move_index is a cell, not a tile number: the tile in that cell moves to the blank's
            // cell and the two matrix entries swap. Adjacency to the blank is not checked here, so
            // only a tile that SetCollisions enabled should arrive here.
            int position = 0;

            for (int i = 0; i < number_of_puzzle; i++) //FIND THE BLIND POSITION TO SWAP
            {
                if (matrix[i] == 0)
                {
                    position = i;
                }
            }

            puzzles[matrix[move_index]].transform.position = new Vector3(x_positions[position] - puzzle_x_size / 960.0f,
                y_positions[position] - puzzle_y_size / 960.0f,
                0.0f);
            matrix[position] = matrix[move_index];
            matrix[move_index] = 0;
            
            if (audioSource != null && moveClip != null)
            {
                audioSource.PlayOneShot(moveClip);
            }
            
            // Re-enabling after every move keeps the clickable tiles equal to the blank's new
            // neighbours.
            SetCollisions();
        }

        //ENABLE ONLY THE POSIBLE PUZZLES TO MOVE
        private void SetCollisions()
        {
            // Enables the tiles in the cells next to the blank and disables every other tile,
            // using the same neighbour lists as Shuffle.
            int position = 0;

            for (int i = 0; i < number_of_puzzle; i++)
            {
                if (matrix[i] == 0)
                {
                    position = i;
                }
            }

            int[] poss_index = new int[2];
            if (number_of_puzzle == NO_SIMPLE_PUZZLE)
            {
                switch (position)
                {
                    case 0:
                        poss_index = new[] { 1, 2 };
                        break;
                    case 1:
                        poss_index = new[] { 0, 3 };
                        break;
                    case 2:
                        poss_index = new[] { 0, 3 };
                        break;
                    case 3:
                        poss_index = new[] { 1, 2 };
                        break;
                }
            }
            else if (number_of_puzzle == NO_EASY_PUZZLE)
            {
                switch (position)
                {
                    case 0:
                        poss_index = new[] { 1, 3 };
                        break;
                    case 1:
                        poss_index = new[] { 0, 2, 4 };
                        break;
                    case 2:
                        poss_index = new[] { 1, 5 };
                        break;
                    case 3:
                        poss_index = new[] { 0, 4, 6 };
                        break;
                    case 4:
                        poss_index = new[] { 1, 3, 5, 7 };
                        break;
                    case 5:
                        poss_index = new[] { 2, 4, 8 };
                        break;
                    case 6:
                        poss_index = new[] { 3, 7 };
                        break;
                    case 7:
                        poss_index = new[] { 4, 6, 8 };
                        break;
                    case 8:
                        poss_index = new[] { 5, 7 };
                        break;
                }
            }
            else if (number_of_puzzle == NO_HARD_PUZZLE)
            {
                switch (position)
                {
                    case 0:
                        poss_index = new[] { 1, 4 };
                        break;
                    case 1:
                        poss_index = new[] { 0, 2, 5 };
                        break;
                    case 2:
                        poss_index = new[] { 1, 3, 6 };
                        break;
                    case 3:
                        poss_index = new[] { 2, 7 };
                        break;
                    case 4:
                        poss_index = new[] { 0, 5, 8 };
                        break;
                    case 5:
                        poss_index = new[] { 1, 4, 6, 9 };
                        break;
                    case 6:
                        poss_index = new[] { 2, 5, 7, 10 };
                        break;
                    case 7:
                        poss_index = new[] { 3, 6, 11 };
                        break;
                    case 8:
                        poss_index = new[] { 4, 9, 12 };
                        break;
                    case 9:
                        poss_index = new[] { 5, 8, 10, 13 };
                        break;
                    case 10:
                        poss_index = new[] { 6, 9, 11, 14 };
                        break;
                    case 11:
                        poss_index = new[] { 7, 10, 15 };
                        break;
                    case 12:
                        poss_index = new[] { 8, 13 };
                        break;
                    case 13:
                        poss_index = new[] { 9, 12, 14 };
                        break;
                    case 14:
                        poss_index = new[] { 10, 13, 15 };
                        break;
                    case 15:
                        poss_index = new[] { 11, 14 };
                        break;
                }
            }

            // One pass over the cells walks the neighbour list with poss_index_aux, which advances
            // only on a match and stops at the last entry, so the list must be ascending for every
            // neighbour to be found. Example 3 by 3 with the blank in cell 4: cells 1, 3, 5 and 7
            // are enabled and the rest, including the blank, disabled.
            int poss_index_aux = 0;
            for (int i = 0; i < number_of_puzzle; i++)
            {
                if (poss_index[poss_index_aux] == i)
                {
                    puzzles[matrix[i]].GetComponent<Puzzle>().setEnabled(true);

                    if (poss_index_aux < poss_index.Length - 1)
                    {
                        poss_index_aux++;
                    }
                }
                else
                {
                    puzzles[matrix[i]].GetComponent<Puzzle>().setEnabled(false);
                }
            }
        }

        //DISABLE ALL PUZZLES
        private void DisableCollisions()
        {
            // Indexes puzzles by tile number directly, so every tile, the blank included, is
            // disabled.
            for (int i = 0; i < number_of_puzzle; i++)
            {
                puzzles[i].GetComponent<Puzzle>().setEnabled(false);
            }
        }

        //#####################
        //####SOLVED PUZZLE####
        //#####################

        private IEnumerator SolvedPuzzle()
        {
            // The 100 points come on top of the per-cell points already earned, and leaving
            // PuzzleReady stops Update's checks while this runs.
            AddScore(100);
            _gameState = SlidePuzzleState.PuzzleBeingScored;
            
            if (audioSource != null && correctClip != null)
            {
                audioSource.PlayOneShot(correctClip);
            }
            
            DisableCollisions(); //TO AVOID AUTO SHUFFLE
            yield return new WaitForSeconds(0.5f);
            // After 0.5 seconds the full picture returns on the preview image and is held 1.5
            // seconds before the tiles are removed.
            qImage.GetComponent<SpriteRenderer>().sprite = currentSprite;
            yield return new WaitForSeconds(1.5f);
            ClearAllObjects();
            // Moves on to the next picture in the shuffled order; SetPuzzle wraps the index at 34.
            current_index++;
            yield return new WaitForSeconds(1.5f);
            // Returning to NoPuzzle makes Update start a new setup on the next frame.
            _gameState = SlidePuzzleState.NoPuzzle;
        }

        //########################
        //####RESET PUZZLE PATH###
        //########################

        private IEnumerator ResetPuzzle()
        {
            // A reset gives no points: tiles are disabled and destroyed, the picture index
            // advances, and after one second a new puzzle is built directly instead of through the
            // NoPuzzle state.
            DisableCollisions();
            ClearAllObjects();
            current_index++;
            yield return new WaitForSeconds(1.0f);
            StartCoroutine(SetPuzzle());
        }

        /// <summary>
        /// Hides the preview and destroys each tile object; the null check skips entries that were
        /// never created or are already destroyed.
        /// </summary>
        private void ClearAllObjects()
        {
            qImage.SetActive(false);

            for (int i = 0; i < number_of_puzzle; i++)
            {
                if (puzzles[i] != null)
                {
                    Destroy(puzzles[i].gameObject);
                }
            }
        }
    }
}
