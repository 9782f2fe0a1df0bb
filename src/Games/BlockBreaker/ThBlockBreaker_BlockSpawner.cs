using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.BlockBreaker
{
    /// Class that create and controls an array of blocks and creates explosions if needed
    public class ThBlockBreaker_BlockSpawner : MonoBehaviour
    {
        [SerializeField] private GameObject[] blockPrefabs;
        
        private GameObject block;
        /// How many blocks exist
        private int blocksLeft;
        private int columnSize, rowSize;
        private Vector2 blockSize;
        private ThBlockBreaker_BlockObject[,] blockWall;
        private BlockPaternHolder paternHolder;

        /// <summary>
        /// Difficulty sets wall size and prefab before the first wall is spawned.
        /// </summary>
        private void Start()
        {
            paternHolder = new BlockPaternHolder();
            
            SetDifficulty();
            NextLevel();
        }

        /// Easier block prefabs are arranged first on the array so some simple indexing works
        /// Don't you dare put a difficulty in the middle of another
        private void SetDifficulty()
        {
            switch (ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    block = blockPrefabs[0];
                    columnSize = 4;
                    rowSize = 3;
                    break;
                case Difficulty.Medium:
                    block = blockPrefabs[1];
                    columnSize = 6;
                    rowSize = 4;
                    break;
                case Difficulty.Hard:
                    block = blockPrefabs[2];
                    columnSize = 8;
                    rowSize = 5;
                    break;
                default:
                    Debug.LogError($"{ThBlockBreaker_Pointer.mainScript.difficulty.ToString()} isn't a valid difficulty.");
                    block = blockPrefabs[0];
                    columnSize = 4;
                    rowSize = 3;
                    break;
            }
            
            // A small gap is added so neighbouring blocks do not overlap: 0.05 across and 0.01
            // down.
            blockSize = block.GetComponent<ThBlockBreaker_BlockObject>().size + new Vector2(0.05f, 0.01f);
        }

        /// Creates the integer matrix that will decide which block is placed on the 2D array
        private int[,] GenerateRandomList()
        {
            /// the integer matrix
            int[,] randomList = new int[rowSize, columnSize];
            
            /// used in later instantiation of types
            List<int[]> availableList = new List<int[]>();

            int[,] pattern = paternHolder.GetRandomLayout();

            for (int i = 0; i < pattern.GetLength(0); i++)
            {
                // -1 marks an empty cell; 0 is a normal block and any other value is a BlockType.
                randomList[pattern[i, 0], pattern[i, 1]] = -1;
            }
            
            for(int i = 0; i < rowSize; i++)
            {
                for(int j = 0; j < columnSize; j++)
                {
                    if (randomList[i, j] == 0)
                    {
                        availableList.Add(new [] { i, j });
                    }
                }
            }
            
            List<BlockType> typeList = new List<BlockType>();
            
            // For any difficulty, there is an explosive block instantiated
            typeList.Add(BlockType.ExplosiveBlock);

            int specialBlockCount;
            
            switch (ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    // Random.Range with ints excludes the maximum, so easy gets 0 or 1 special
                    // blocks, medium 2 or 3, hard 3 to 5.
                    specialBlockCount = Random.Range(0, 2);
                    break;
                case Difficulty.Medium:
                    specialBlockCount = Random.Range(2, 4);
                    
                    typeList.Add(BlockType.BallBlock);
                    typeList.Add(BlockType.SingleArmoredBlock);
                    break;
                case Difficulty.Hard:
                    specialBlockCount = Random.Range(3, 6);
                    typeList.Add(BlockType.BallBlock);
                    typeList.Add(BlockType.SingleArmoredBlock);
                    typeList.Add(BlockType.DoubleArmoredBlock);
                    break;
                default:
                    specialBlockCount = Random.Range(0, 3);
                    Debug.LogError($"{ThBlockBreaker_Pointer.mainScript.difficulty.ToString()} isn't a valid difficulty.");
                    break;
            }

            for(int i = 0; i < specialBlockCount; i++)
            {
                // If earlier picks emptied availableList this throws, since Range(0, 0) gives 0
                // and index 0 does not exist.
                int[] ranId = availableList[Random.Range(0, availableList.Count)];
                randomList[ranId[0], ranId[1]] = (int)typeList[Random.Range(0, typeList.Count)];
                // Clears the 3x3 neighbourhood so special blocks are never adjacent.
                RemoveBlocks(availableList, ranId[0], ranId[1]);
            }
            
            return randomList;
        }

        /// Instantiate the blockwall and sends the instruction to activate
        /// to the BlockObjects themselves
        private void SpawnBlocks()
        {
            int[,] randomList = GenerateRandomList();

            blockWall = new ThBlockBreaker_BlockObject[rowSize, columnSize];
            
            for(int i = 0; i < rowSize; i++)
            {
                for(int j = 0; j < columnSize; j++)
                {
                    // Row i goes downward from the spawner, column j to the right.
                    if (randomList[i, j] >= 0)
                    {
                        Vector3 pos = new Vector3(j * blockSize.x + transform.position.x, -i * blockSize.y + transform.position.y);
                        
                        GameObject newBlock = Instantiate(block, pos, Quaternion.identity, transform);
                        BlockType type = (BlockType) randomList[i,j];
                        
                        blockWall[i, j] = newBlock.GetComponent<ThBlockBreaker_BlockObject>();
                        blockWall[i, j].Initialize(this, type, i, j);
                        
                        // blocksLeft is never reset here; it relies on reaching zero before the
                        // next wall.
                        blocksLeft++;
                    }
                }
            }
        }
        
        // Every empty space around the blocked position can't be spawned as a special block
        // Not full proof, but works
        private void RemoveBlocks(List<int[]> listToBeCleaned, int y, int x)
        {
            for (int i = listToBeCleaned.Count - 1; i >= 0; i--)
            {
                int checkedY = listToBeCleaned[i][0];
                int checkedX = listToBeCleaned[i][1];
                
                if(checkedY >= y - 1 && checkedY <= y + 1 &&
                   checkedX >= x - 1 && checkedX <= x + 1)
                    listToBeCleaned.RemoveAt(i);
            }
        }

        /// I just decided the name of the function is a better name for what
        /// it's intended to do
        public void NextLevel()
        {
            SpawnBlocks();
        }
        
        #region External Communication
        
        /// When an explosive block is destroyed, this function is called by it
        /// to destroy the surrounding blocks while also keeping the index in between the sides of the blockwall
        public void ResolveExplosion(int i, int k)
        {
            // Clamps the 3x3 blast to the wall; at column 0 minX stays 0 and at the last column
            // maxX stays there.
            int minX = k - 1 > 0 ? k - 1 : 0;
            int maxX = k + 1 < columnSize ? k + 1 : k;

            int minY = i - 1 > 0 ? i - 1 : 0;
            int maxY = i + 1 < rowSize ? i + 1 : i;
            
            for (int j = minY; j <= maxY; j++)
            {
                for (int h = minX; h <= maxX; h++)
                {
                    // Skips already destroyed blocks
                    if (blockWall[j, h] != null)
                    {
                        // The exploding block is at the centre but is already marked destroyed, so
                        // hitting it again is ignored.
                        blockWall[j, h].BlockHit(true);
                    }
                }
            }
        }

        /// Called by blocks once they are destroyed, it has the function of updating the block wall
        /// and checking if the game is over
        public void BlockDestroyed(int i, int k)
        {
            blocksLeft--;
            blockWall[i, k] = null;

            // Last block gone starts the level change once.
            if (blocksLeft <= 0)
            {
                StartCoroutine(ThBlockBreaker_Pointer.mainScript.PrepareForNextLevel());
            }
        }
        
        #endregion
    }
}
