/*
 * Plays falling blocks on an 11-row by 9-column grid, where row 0 and columns 0 and 8 are walls,
 * leaving columns 1-7 and rows 1-10 for play. Horizontal input from keyboard, joint rotation or
 * hand position moves the current block one column at a time through overlapping ranges.
 * SpawnBlock creates a weighted random piece and starts MoveDown, which drops it a row per
 * interval until blocked. RestBlock then records its cells, CheckRow clears and scores full rows,
 * and the next block spawns. A block resting above the top calls EndGame, which clears the board
 * and restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Games.FallingBlocks
{
    public class GameController : AbstractGameController
    {
        // Gain for ClimbingPath
        [SerializeField] private float _gainModifier = 1.0f;
        private float _keyboardGain = 0.01f;

        /// <summary>
        /// For each occupied playable cell, blocksBoard holds the settled cube at [row, column], so
        /// cleared rows can be destroyed and shifted visually.
        /// </summary>
        public GameObject[,] blocksBoard;
        public GameObject[] blocks;
        public GameObject board;
        public GameObject blockInPlay;

        [SerializeField] private GameObject blockHolder;
        [SerializeField] private GameObject _positionIndicator;

        /// <summary>
        /// Each cell holds 1 for walls and settled cells and 0 for empty ones, indexed [row,
        /// column] with row 0 at the bottom.
        /// </summary>
        private int[,] _gameBoard;
        private float _fallingSpeed = 0.8f;
        /// <summary>
        /// Holds the lower and upper input bounds for the block's current column; crossing either
        /// bound moves the block.
        /// </summary>
        private float[] _range;
        private int _score;
        /// <summary>
        /// Stays false while a block is being created, so SideMove ignores input in that moment.
        /// </summary>
        private bool canMove;

        private bool _keyboardMode = false;
        /// <summary>
        /// Keyboard input is summed over frames instead of read as an absolute position, so the
        /// running value is kept here.
        /// </summary>
        private float positionX;
        
        // Sound-related stuff
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _settle;
        [SerializeField] private AudioClip _line;
        [SerializeField] private AudioClip _gameover;
        [SerializeField] private AudioClip _moveDown;


        private void Awake()
        {
            difficulty = Control.LocationPointer.scenarioLoader.GetCurrentDifficulty();
            _fallingSpeed = GetFallingSpeed(difficulty);
        }

        /// <summary>
        /// A smaller value means less wait between one-row drops: 1.5 seconds on Easy, 0.8 on
        /// Medium and 0.4 on Hard.
        /// </summary>
        private static float GetFallingSpeed(Difficulty difficulty)
        {
            switch (difficulty)
            {
                // time between each block placement is limited by fallingSpeed
                case Difficulty.Easy:
                    return 1.5f;
                case Difficulty.Medium:
                    return 0.8f;
                case Difficulty.Hard:
                    return 0.4f;
                default:
                    Debug.LogError($"Difficulty {difficulty} is not defined.");
                    return 0.8f;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            SetupGameUI();
            NewGame();
        }

        void NewGame()
        {
            //makes an empty board from 11 rows and 9 columns(only 7 columns are drawn tho)
            _gameBoard = new int[11, 9];
            blocksBoard = new GameObject[11, 9];

            // sets the perimeter of the gameBoard to filled.
            for (int i = 0; i < 11; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Row 0 is the floor and columns 0 and 8 are the side walls. The top stays
                    // open so blocks can enter from above row 10.
                    if (i == 0 || j == 0 || j == 8)
                    {
                        _gameBoard[i, j] = 1;
                    }
                    else
                    {
                        _gameBoard[i, j] = 0;
                    }
                }
            }

            // _range starts as {0, 0}, so after NewGame the first nonzero input moves the block
            // one column and sets a real range.
            _range = new float[2];
            SpawnBlock();
        }

        void SpawnBlock()
        {
            canMove = false;

            // Range gives 0-17, weighted as 4 chances each for pieces 0 and 1, 3 each for 2 and 3,
            // 2 for 4, and 1 each for 5 and 6.
            var r = Random.Range(0, 18);
            var piece = 0;

            if (r <= 3)
            {
                piece = 0;
            }
            else if (r >= 4 && r <= 7)
            {
                piece = 1;
            }
            else if (r >= 8 && r <= 10)
            {
                piece = 2;
            }
            else if (r >= 11 && r <= 13)
            {
                piece = 3;
            }
            else if (r >= 14 && r <= 15)
            {
                piece = 4;
            }
            else if (r == 16)
            {
                piece = 5;
            }
            else
            {
                piece = 6;
            }

            blockInPlay = Instantiate(blocks[piece],
                GetSpawnPosition(_positionIndicator.transform.position.x,
                    blocks[piece].GetComponent<BlockObject>().dimension),
                Quaternion.Euler(0, 0, 0), blockHolder.transform);

            canMove = true;
            StartCoroutine(MoveDown());
        }

        private Vector3 GetSpawnPosition(float galterioPosition, Vector2 dimension)
        {
            float position = galterioPosition;
            // The spawn x is clamped between -3 and 5 minus (width + 1), then rounded. Example:
            // width 3 gives a right limit of 1, so a wide piece at column 5 still covers columns
            // 5-7.
            float positionLimitRight = 5f - (dimension.x + 1f);
            if (galterioPosition < -3f)
            {
                position = -3f;
            }
            else if (galterioPosition > positionLimitRight)
            {
                position = positionLimitRight;
            }

            // y 6.5 maps to row 11, one above the board, so the board checks skip that row until
            // the block falls into it.
            return new Vector3(Mathf.Round(position), 6.5f, -1f);
        }

        private void Update()
        {
            float galterioPosition = 0;

            if (_keyboardMode)
            {
                // At full axis this adds 0.01 per frame, without frame-time scaling.
                galterioPosition = positionX + InputHelper.GetAxis("Horizontal") * _keyboardGain;
                positionX = galterioPosition;
            }
            else
            {
                if (Control.LocationPointer.handMovementScript.deviceModeValue == DeviceMode.JointMode)
                {
                    galterioPosition = Control.LocationPointer.handMovementScript.GetHorizontalRotation();
                }
                else
                {
                    galterioPosition = Control.LocationPointer.handMovementScript.filteredPosition.x;
                }

                // A NaN reading from the tracker is treated as the centre.
                if (float.IsNaN(galterioPosition))
                {
                    galterioPosition = 0;
                }

                galterioPosition *= _gainModifier;
            }

            // Fit galterio space to game space: -1 maps to -3 and 1 maps to 3
            var gameBoardPosition = (galterioPosition + 1) * 6 / 2 - 3;

            // Example: an input of 0.5 gives (0.5 + 1) * 6 / 2 - 3 = 1.5.
            _positionIndicator.transform.position = new Vector3(gameBoardPosition, -3.75f, -2f);

            if (blockInPlay == null)
            {
                return;
            }

            //if blockInPlay.transform.position.x is 0, the _range[0] = -0.2f;   _range[1] = 0.2f;
            //if (galterioPosition is below -0.2, I move the block to the left and set the range again to -0.3 -= -0.1)
            //Same principle for all the other lanes, therefore always 2 lanes to travel

            if (galterioPosition < _range[0])
            {
                // The ranges overlap, which keeps the block from flickering between columns. After
                // moving right from column 0 at above 0.2, column 1's range of 0.1-0.5 needs input
                // below 0.1 to move back left.
                SetRange((int)(blockInPlay.transform.position.x - 1));
                SideMove(-1);
            }

            if (galterioPosition > _range[1])
            {
                SetRange((int)(blockInPlay.transform.position.x + 1));
                SideMove(1);
            }
        }

// setting the accepted controld range for each BLOCK
        void SetRange(int currentColumn)
        {
            // A column outside -3..3 leaves _range as it was.
            switch (currentColumn)
            {
                case -3:
                    _range[0] = -1f;
                    _range[1] = -0.7f;
                    break;
                case -2:
                    _range[0] = -0.8f;
                    _range[1] = -0.4f;
                    break;
                case -1:
                    _range[0] = -0.5f;
                    _range[1] = -0.1f;
                    break;
                case 0:
                    _range[0] = -0.2f;
                    _range[1] = 0.2f;
                    break;
                case 1:
                    _range[0] = 0.1f;
                    _range[1] = 0.5f;
                    break;
                case 2:
                    _range[0] = 0.4f;
                    _range[1] = 0.8f;
                    break;
                case 3:
                    _range[0] = 0.7f;
                    _range[1] = 1f;
                    break;
            }
        }

        void SideMove(int side)
        {
            if (!canMove)
            {
                return;
            }

            var j = 0;
            var k = 0;

            var pos = blockInPlay.transform.position;
            for (var i = 0; i < blockInPlay.transform.childCount; i++)
            {
                j++;

                var childObj = blockInPlay.transform.GetChild(i).gameObject;
                var childPos = GetMatrixPosition(childObj.transform.position);
                if (childPos[1] > 10)
                {
                    k++;
                }
                else
                {
                    if (_gameBoard[childPos[1], childPos[0] + side] == 0)
                    {
                        k++;
                    }
                }
            }


            // The move test uses the block's origin cell and its dimension rectangle. The side
            // move plays the _moveDown clip.
            if (CanMoveSideways(side
                    , GetMatrixPosition(blockInPlay.transform.position),
                    blockInPlay.GetComponent<BlockObject>()
                        .dimension))
            {
                blockInPlay.transform.position += new Vector3(side, 0, 0);

                //play audio
                _audioSource.clip = _moveDown;
                _audioSource.Play();
            }
        }

        /// <summary>
        /// Checks every cell of the width-by-height rectangle from the origin, shifted by side.
        /// Rows 11 and up are skipped, while column 0, column 8 and beyond, or a filled cell reject
        /// the move. Example: origin column 7, width 1, side +1 tests column 8 and fails.
        /// </summary>
        private bool CanMoveSideways(int side, int[] blockPosition, Vector2 blockDimension)
        {
            for (int i = 0; i < blockDimension.x; i++)
            {
                //for-loop for width
                for (int j = 0; j < blockDimension.y; j++)
                {
                    // column: position so far + the width of the block + the side move
                    var h = blockPosition[0] + i +
                            side;
                    // row: position so far + the height of the block
                    var w = blockPosition[1] + j;

                    // check if the block is below the top
                    if (w < _gameBoard.GetLength(0))
                    {
                        //if it at the end of the right side    or    the end of the left side    or there is an obstacle
                        if (h >= _gameBoard.GetLength(1) || h <= 0 || _gameBoard[w, h] == 1)
                        {
                            return false; // return FALSE if there is an obstacle
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The first drop happens as soon as the block spawns, then one row per _fallingSpeed
        /// seconds. The coroutine ends after resting the block, and SpawnBlock inside RestBlock
        /// starts the next one.
        /// </summary>
        IEnumerator MoveDown()
        {
            while (true)
            {
                var blockDimension = blockInPlay.GetComponent<BlockObject>().dimension;
                var blockPos = GetMatrixPosition(blockInPlay.transform.position);

                if (CanMoveDown(blockPos, blockDimension))
                {
                    blockInPlay.transform.position -= new Vector3(0, 1, 0);
                }
                else
                {
                    RestBlock(blockInPlay);
                    yield break;
                }

                yield return new WaitForSeconds(_fallingSpeed);
            }
        }

        /// <summary>
        /// Tests the row below each cell of the rectangle, ignoring rows 11 and up. Row -1 or a
        /// filled cell stops the fall, so with row 0 filled the lowest a block can rest is row 1.
        /// </summary>
        private bool CanMoveDown(int[] blockPosition, Vector2 blockDimension)
        {
            for (var i = 0; i < blockDimension.x; i++)
            {
                for (var j = 0; j < blockDimension.y; j++)
                {
                    int x = blockPosition[0] + i;
                    int y = blockPosition[1] + j - 1;

                    // check if the block is below the top
                    if (y < _gameBoard.GetLength(0))
                    {
                        if (y < 0 || _gameBoard[y, x] == 1)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        void RestBlock(GameObject blockToRest)
        {
            var children = new List<GameObject>();
            // Children are copied first because SetParent below removes them from blockToRest,
            // which would shift indices in a direct loop.
            for (int i = 0; i < blockToRest.transform.childCount; i++)
            {
                children.Add(blockToRest.transform.GetChild(i).gameObject);
            }

            foreach (var child in children)
            {
//defaulting the blockInPlay to GameOver state;
                if (GetMatrixPosition(child.transform.position)[1] >= _gameBoard.GetLength(0))
                {
                    StartCoroutine(EndGame());
                    return;
                }

                child.transform.SetParent(board.transform);
                var matrixPos = GetMatrixPosition(child.transform.position);
                _gameBoard[matrixPos[1], matrixPos[0]] = 1;
                blocksBoard[matrixPos[1], matrixPos[0]] = child;
            }

            _audioSource.clip = _settle;
            _audioSource.Play();

            // The parent has no cubes left by now. CheckRow must run before SpawnBlock so the new
            // piece sees the cleared grid.
            Destroy(blockToRest);
            CheckRow();
            SpawnBlock();
        }

        int[] GetMatrixPosition(Vector3 position)
        {
            // The int cast truncates toward zero. Example: world (-3, 1.5) gives column 1, row 6,
            // and (3, -3.5) gives column 7, row 1.
            int x = (int) (position.x + 4);
            int y = (int) (position.y + 4.5f);

            return new int[] {x, y};
        }

        private void CheckRow()
        {
            // Scans rows 10 down to 1. After a row clears, everything above shifts down and the
            // scan restarts at row 10, so shifted rows are checked again.
            int rowsRemoved = 0;

            // check current rows if column 1-7 are filled
            for (int i = 10; i > 0;)
            {
                bool isRowFilled = true;

                for (int j = 1; j < 8; j++)
                {
                    if (_gameBoard[i, j] == 0)
                    {
                        isRowFilled = false;
                    }
                }

                if (isRowFilled)
                {
                    rowsRemoved += 1;
                    //play audio
                    _audioSource.clip = _line;
                    _audioSource.Play();

                    for (int j = 1; j < 8; j++)
                    {
                        Destroy(blocksBoard[i, j]);
                        _gameBoard[i, j] = 0;
                    }

                    // move all rows above down by 1
                    for (; i < 10; i++)
                    {
                        for (int j = 1; j < 8; j++)
                        {
                            // Each row takes the contents of the row above, and its cube moves
                            // down one world unit to match. When this loop ends, i is 10.
                            if (blocksBoard[i + 1, j] != null)
                            {
                                var position = blocksBoard[i + 1, j].transform.position;
                                blocksBoard[i + 1, j].transform.position =
                                    new Vector3(position.x, position.y - 1, -1);
                            }

                            blocksBoard[i, j] = blocksBoard[i + 1, j];
                            _gameBoard[i, j] = _gameBoard[i + 1, j];
                        }
                    }

                    // set top row empty
                    for (int j = 1; j < 8; j++)
                    {
                        // Row 10 has no row above it to copy from, so it is emptied.
                        blocksBoard[i, j] = null;
                        _gameBoard[i, j] = 0;
                    }

                    i = 10;
                }
                else
                {
                    i--;
                }
            }

            // Scoring counts rows cleared by one resting block: 1 gives 170, 2 give 425, 3 or more
            // give 950.
            if (rowsRemoved == 1)
            {
                AddScore(170);
            }
            else if (rowsRemoved == 2)
            {
                AddScore(425);
            }
            else if (rowsRemoved >= 3)
            {
                AddScore(950);
            }
        }

        IEnumerator EndGame()
        {
            //audio play _gameover

            _audioSource.clip = _gameover;
            _audioSource.Play();
            var children = new List<GameObject>();
            for (int i = 0; i < board.transform.childCount; i++)
            {
                children.Add(board.transform.GetChild(i).gameObject);
            }

            foreach (var child in children)
            {
                Destroy(child);
            }

            Destroy(blockInPlay);

            // The board stays empty for 1.7 seconds before NewGame rebuilds both grids and spawns
            // a block.
            yield return new WaitForSeconds(1.7f);

            NewGame();
        }
    }
}
