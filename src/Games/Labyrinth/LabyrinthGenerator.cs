/*
 * Builds a random maze on a square bool grid, where true marks path cells, and spawns it as
 * objects under a holder. GenerateLabyrinth picks the prefab, grid size and holder position by
 * difficulty. GenerateGrid carves one left-to-right path with GetValidMove and retries recursively
 * until GridIsAcceptable passes. The accepted grid is kept in previousGrid so the next maze must
 * differ, and every spawned object goes into _instances so DeleteLabyrinth can remove the maze.
 * The end point is spawned hidden until ShowEndPoint.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Games.Labyrinth
{
    public class LabyrinthGenerator : MonoBehaviour
    {
        [SerializeField] private GameObject _easyBlock;
        [SerializeField] private GameObject _mediumBlock;
        [SerializeField] private GameObject _hardBlock;
        [SerializeField] private GameObject _midPoint;
        [SerializeField] private GameObject _endPoint;

        [SerializeField] private GameObject _gridHolder;

        /// <summary>
        /// Once iteration reaches this, any grid is accepted, which caps GenerateGrid at 100 calls
        /// per maze.
        /// </summary>
        private const int maxTries = 100;

        private GameObject _endPointInstance;

        private List<GameObject> _instances = new List<GameObject>();

        /// <summary>
        /// Last accepted grid; an identical new grid is rejected so that consecutive mazes differ.
        /// </summary>
        private bool[,] previousGrid;

        public void GenerateLabyrinth(Difficulty difficulty)
        {
            const int attempts = 1;
            GameObject block;
            bool[,] grid;
            if (difficulty == Difficulty.Hard)
            {
                block = _hardBlock;
                grid = GenerateGrid(difficulty, 8, 8, iteration: attempts);
                // -18 / 2 is integer division giving -9, while -21 / 2f gives -10.5;
                // PlaceLabyrinth offsets every cell from this holder position.
                _gridHolder.transform.position = new Vector3(-18 / 2, -21 / 2f, 0);
            }
            else if (difficulty == Difficulty.Medium)
            {
                block = _mediumBlock;
                grid = GenerateGrid(difficulty, 6, 6, iteration: attempts);
                _gridHolder.transform.position = new Vector3(-18 / 2, -20 / 2, 0);
            }
            else
            {
                block = _easyBlock;
                grid = GenerateGrid(difficulty, 4, 4, iteration: attempts);
                _gridHolder.transform.position = new Vector3(-17 / 2f, -18 / 2, 0);
            }

            previousGrid = grid;
            PlaceLabyrinth(grid, block);
        }

        /// <summary>
        /// Indexes cells as [x, y]. The path starts in column 0 at a random row from 1 to rows - 2,
        /// because the int Random.Range excludes its upper bound. It steps into column 1 and walks
        /// until it reaches the last column, so the first and last columns each hold one path cell.
        /// The top and bottom rows stay walls.
        /// </summary>
        private bool[,] GenerateGrid(Difficulty difficulty, int columns, int rows, int iteration)
        {
            bool[,] grid = new bool[columns, rows];

            //get random y
            int randomY = Random.Range(1, rows - 1);
            grid[0, randomY] = true;
            grid[1, randomY] = true;

            //position
            int[] movePos = new int[2] { 1, randomY };

            while (movePos[0] < columns - 1)
            {
                int[] validMove = GetValidMove(grid, movePos);
                movePos[0] += validMove[0];
                movePos[1] += validMove[1];

                grid[movePos[0], movePos[1]] = true;
            }

            if (!GridIsAcceptable(difficulty, iteration, previousGrid, grid))
            {
                return GenerateGrid(difficulty, columns, rows, iteration + 1);
            }

            return grid;
        }

        /// <summary>
        /// Right is always offered. Up or down is offered only if it stays within rows 1 to rows -
        /// 2 and both the target cell and the cell left of it are empty. A vertical run cannot
        /// reverse, because the cell it came from is filled, so the walk always reaches the last
        /// column. All candidates are equally likely.
        /// </summary>
        private int[] GetValidMove(bool[,] grid, int[] position)
        {
            //the position parameter passed should always have a pass
            if (position[0] >= grid.GetLength(0) || position[0] < 1)
            {
                Debug.LogError($"Position x: {position[0]} y: {position[1]} is outside the grid row size {grid.GetLength(0)} column size {grid.GetLength(1)}");
            }

            List<int[]> validMoves = new List<int[]> { new int[] { 1, 0 } };

            if (position[1] < grid.GetLength(1) - 2 && !grid[position[0], position[1] + 1] && !grid[position[0] - 1, position[1] + 1])
            {
                validMoves.Add(new int[] { 0, 1 });
            }
            if (position[1] > 1 && !grid[position[0], position[1] - 1] && !grid[position[0] - 1, position[1] - 1])
            {
                validMoves.Add(new int[] { 0, -1 });
            }

            return validMoves[Random.Range(0, validMoves.Count)];
        }

        /// <summary>
        /// Cells are placed ten times the block's scale apart, with the z scale used for rows to
        /// match the -90° X rotation of each instance. Empty cells become walls. The path cell in
        /// column 0 becomes the mid point, pushed toward the cell's left edge. The last-column path
        /// cell becomes the inactive end point, pushed right. All other path cells become invisible
        /// ScorablePath blocks.
        /// </summary>
        private void PlaceLabyrinth(bool[,] grid, GameObject block)
        {
            int row = grid.GetLength(0);
            int colums = grid.GetLength(1);

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < colums; j++)
                {
                    //change pos to local scale.
                    float posX = this._gridHolder.transform.position.x + i * block.transform.localScale.x * 10;
                    float posY = this._gridHolder.transform.position.y + j * block.transform.localScale.z * 10;
                    Vector3 pos = new Vector3(posX, posY, 1);

                    if (!grid[i, j])
                    {
                        GameObject wall = Instantiate(block, pos, Quaternion.Euler(new Vector3(-90, 0, 0)), this._gridHolder.transform);
                        wall.GetComponent<LabyrinthType>().type = LabyrinthTypeEnum.Wall;
                        _instances.Add(wall);
                    }
                    else if (i == 0)
                    {
                        //placing the mid point
                        float x = -block.transform.localScale.x / 2 * 10 + _midPoint.transform.localScale.x;
                        _instances.Add(Instantiate(_midPoint, pos + new Vector3(x, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)), this._gridHolder.transform));
                    }
                    else if (i == colums - 1)
                    {
                        //placing an end point
                        float x = block.transform.localScale.x / 2 * 10 - _endPoint.transform.localScale.x;
                        _endPointInstance = Instantiate(_endPoint, pos + new Vector3(x, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)), this._gridHolder.transform);
                        _endPointInstance.SetActive(false);
                        _instances.Add(_endPointInstance);
                    }
                    else
                    {
                        //path blocs which can be walked on, but are not really walls.
                        GameObject newBlock = Instantiate(block, pos, Quaternion.Euler(new Vector3(-90, 0, 0)), this._gridHolder.transform);
                        newBlock.GetComponent<MeshRenderer>().enabled = false;
                        newBlock.GetComponent<LabyrinthType>().type = LabyrinthTypeEnum.ScorablePath;
                        _instances.Add(newBlock);
                    }
                }
            }
        }

        /// <summary>
        /// The try limit is checked first so retries always end; then complexity is checked, then
        /// equality with the previous maze.
        /// </summary>
        private bool GridIsAcceptable(Difficulty difficulty, int iteration, bool[,] previousGrid, bool[,] currentGrid)
        {
            if (iteration >= maxTries)
            {
                return true;
            }
            if (GridTooSimple(difficulty, currentGrid))
            {
                return false;
            }
            return !GridsIdentical(previousGrid, currentGrid);
        }

        /// <summary>
        /// Easy grids are never too simple; Medium rejects straight lines, and Hard also rejects
        /// paths with fewer than three corners.
        /// </summary>
        private bool GridTooSimple(Difficulty difficulty, bool[,] grid)
        {
            if (grid == null)
            {
                return true;
            }

            if (difficulty == Difficulty.Easy)
            {
                return false;
            }

            if (PathIsALine(grid))
            {
                return true;
            }

            if (difficulty == Difficulty.Hard && PathHasLessThanThreeCorners(grid))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares the path cell count with the grid's second dimension: a straight path on an 8×8
        /// grid has 8 cells, one per column, and any vertical step adds more.
        /// </summary>
        private bool PathIsALine(bool[,] grid)
        {
            int cols = grid.GetLength(0);
            int rows = grid.GetLength(1);

            // if there are more path elements than columns, it cannot be a horizontal line.
            int pathBlocks = 0;

            for (int row = 0; row < cols; row++)
            {
                for (int col = 0; col < rows; col++)
                {
                    if (grid[row, col])
                    {
                        pathBlocks++;
                    }
                }
            }

            return pathBlocks <= rows;
        }


        /// <summary>
        /// A path cell is a corner when it has path neighbours along both x and y. One vertical run
        /// yields exactly two corners, the cells where the path turns in and out of it, so Hard
        /// rejects any path with a single run.
        /// </summary>
        private bool PathHasLessThanThreeCorners(bool[,] grid)
        {
            int row = grid.GetLength(0);
            int colums = grid.GetLength(1);

            int corners = 0;

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < colums; j++)
                {
                    if (grid[i, j])
                    {
                        // Check if there is another true direcly above or below or to left or right. This is if it is a corner of the path
                        bool a = (i - 1 >= 0 && grid[i - 1, j]) || (i + 1 < row && grid[i + 1, j]);
                        bool b = (j - 1 >= 0 && grid[i, j - 1]) || (j + 1 < colums && grid[i, j + 1]);
                        if (a && b)
                        {
                            corners++;
                        }
                    }
                }
            }

            //there is not enough corners if below 3
            return corners < 3;
        }


        /// <summary>
        /// Null or differently sized grids count as different, so the first maze, which has no
        /// previousGrid, is never rejected as a repeat.
        /// </summary>
        private bool GridsIdentical(bool[,] firstGrid, bool[,] secondGrid)
        {
            if (firstGrid == null || secondGrid == null)
            {
                return false;
            }
            if (firstGrid.GetLength(0) != secondGrid.GetLength(0) || firstGrid.GetLength(1) != secondGrid.GetLength(1))
            {
                return false;
            }
            int row = firstGrid.GetLength(0);
            int colums = firstGrid.GetLength(1);

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < colums; j++)
                {
                    if (firstGrid[i, j] != secondGrid[i, j])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// previousGrid survives deletion, so the next maze is still compared with this one.
        /// </summary>
        public void DeleteLabyrinth()
        {
            foreach (GameObject gameObject in this._instances)
            {
                Destroy(gameObject);
            }
            _instances.Clear();
        }

        /// <summary>
        /// Relies on PlaceLabyrinth having created the end point instance.
        /// </summary>
        public void ShowEndPoint()
        {
            _endPointInstance.SetActive(true);
        }
    }
}
