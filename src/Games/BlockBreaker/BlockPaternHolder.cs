/*
 * Holds the block-wall patterns for each difficulty and hands them out in a random order without
 * repeats. Each pattern is an n-by-2 array of {row, column} cells. The block spawner marks those
 * cells -1 in its grid and places no block there. Which list is used depends on the difficulty
 * read from ThBlockBreaker_Pointer.mainScript, so that reference must be set before construction.
 * GetRandomLayout draws an unshown index and refills the index pool when it runs dry. It may also
 * mirror the chosen pattern left to right, in place, before returning it.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Games.BlockBreaker
{
    /// Class containing the different possibilities for the block layout given by the ball blow
    public class BlockPaternHolder
    {
        /// Patterns that can be chosen but haven't been shown yet
        private List<int> unshownPaterns;
        
        /// <summary>
        /// One list per difficulty, indexed by pattern number. Each entry's rows are {row, column}
        /// cells to leave without a block. Callers get the stored array objects themselves, not
        /// copies, and those objects are flipped in place.
        /// </summary>
        private List<int[,]> easyCombinations;
        private List<int[,]> mediumCombinations;
        private List<int[,]> hardCombinations;

        /// Resets the unshown Patterns
        private void ResetAvailableCombinations()
        {
            // The pool size follows the current difficulty, and any other value is treated as
            // Easy. With the lists built in the constructor this gives 9, 10 or 13 indices.
            int listSize;
            switch (ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    listSize = easyCombinations.Count;
                    break;
                case Difficulty.Medium:
                    listSize = mediumCombinations.Count;
                    break;
                case Difficulty.Hard:
                    listSize = hardCombinations.Count;
                    break;
                default:
                    listSize = easyCombinations.Count;
                    break;
            }

            // The pool is rebuilt from scratch rather than topped up. After a reset, every pattern
            // index from 0 to listSize - 1 can be drawn again, once each.
            unshownPaterns = new List<int>();
            for(int i = 0; i < listSize; i++)
            {
                unshownPaterns.Add(i);
            }
        }

        /// Mirrors the column index of every position in the pattern
        private void ReverseArray(int[,] array, int colNum)
        {
            // Turns the column count into the highest column index, so column c becomes (count -
            // 1) - c. With 4 columns, 0 swaps with 3 and 1 swaps with 2.
            colNum -= 1;
            
            for (int i = 0; i < array.GetLength(0); i++)
            {
                // Only the second value of each pair, the column, changes, and rows stay put. The
                // array is edited in place, so a mirrored pattern stays mirrored the next time it
                // is drawn, until another flip restores it. An empty pattern has zero rows, so the
                // loop does nothing.
                array[i, 1] = colNum - array[i, 1];
            }
        }
        
        /// <summary>
        /// Builds all three pattern lists first, then the index pool. ResetAvailableCombinations
        /// must come last because it reads the list counts.
        /// </summary>
        public BlockPaternHolder()
        {
            #region Generating Easy Combination
            // Easy cells use rows 0 to 2 and columns 0 to 3. This matches the 3-by-4 grid the
            // spawner builds for Easy and the width 4 passed to ReverseArray.
            easyCombinations = new List<int[,]>();
            // Pattern 0 has no cells, so the spawner fills the whole grid. Every difficulty starts
            // with such a pattern.
            easyCombinations.Add(new int[0, 0]); // 0
            easyCombinations.Add(new int[,] // 1
                { 
                    {0, 1},
                    {0, 3},
                    {2, 0},
                    {2, 2}
                });
            easyCombinations.Add(new int[,] // 2
                { 
                    {0, 0},
                    {0, 3},
                    {2, 0},
                    {2, 3}
                });
            easyCombinations.Add(new int[,] // 3
                { 
                    {0, 2},
                    {1, 3},
                    {1, 0},
                    {2, 1}
                });
            easyCombinations.Add(new int[,] // 4
                { 
                    {0, 2},
                    {1, 1},
                    {1, 3},
                    {2, 2},
                    {0, 0},
                    {2, 0}
                });
            easyCombinations.Add(new int[,] // 5
                {
                    {0, 0},
                    {0, 2},
                    {2, 0},
                    {2, 2}
                });
            easyCombinations.Add(new int[,] // 6
                { 
                    {1, 0},
                    {1, 3}, 
                });
            easyCombinations.Add(new int[,] // 7
                { 
                    {1, 1}, 
                    {1, 2}
                });
            easyCombinations.Add(new int[,] // 8
                { 
                    {1, 1},
                    {1, 3}
                });
            #endregion
            
            #region Generating Medium Combinations
            // Medium cells use rows 0 to 3 and columns 0 to 5. This matches the spawner's 4-by-6
            // Medium grid and the width 6 used when mirroring.
            mediumCombinations = new List<int[,]>();
            mediumCombinations.Add(new int[0, 0]); // 0
            mediumCombinations.Add(new int[,] // 1
            {
                { 0, 0 },
                { 0, 5 },
                { 1, 1 },
                { 1, 4 },
                { 2, 2 },
                { 2, 3 },
                { 3, 2 },
                { 3, 3 }
            });
            mediumCombinations.Add(new int[,] // 2
            {
                { 0, 2 },
                { 0, 3 },
                { 1, 2 },
                { 1, 3 },
                { 2, 1 },
                { 2, 4 },
                { 3, 0 },
                { 3, 5 }
            });
            mediumCombinations.Add(new int[,] // 3
            {
                { 0, 0 },
                { 0, 2 },
                { 0, 5 },
                { 1, 1 },
                { 2, 4 },
                { 3, 0 },
                { 3, 3 },
                { 3, 5 }
            });
            mediumCombinations.Add(new int[,] // 4
            {
                { 0, 0 },
                { 0, 3 },
                { 1, 2 },
                { 1, 5 },
                { 2, 0 },
                { 2, 3 },
                { 3, 2 },
                { 3, 5 }
            });
            mediumCombinations.Add(new int[,] // 5
            {
                { 0, 1 },
                { 0, 3 },
                { 0, 5 },
                { 1, 0 },
                { 2, 5 },
                { 3, 0 },
                { 3, 2 },
                { 3, 4 }
            });
            mediumCombinations.Add(new int[,] // 6
            {
                { 0, 0 },
                { 0, 2 },
                { 0, 3 },
                { 0, 5 },
                { 3, 0 },
                { 3, 2 },
                { 3, 3 },
                { 3, 5 }
            });
            mediumCombinations.Add(new int[,] // 7
            {
                { 0, 1 },
                { 0, 4 },
                { 1, 2 },
                { 1, 3 },
                { 2, 2 },
                { 2, 3 },
                { 3, 1 },
                { 3, 4 }
            });
            mediumCombinations.Add(new int[,] // 8
            {
                { 0, 0 },
                { 0, 2 },
                { 0, 4 },
                { 1, 1 },
                { 1, 3 },
                { 1, 5 },
                { 2, 0 },
                { 2, 2 },
                { 2, 4 },
                { 3, 1 },
                { 3, 3 },
                { 3, 5 }
            });
            // Medium pattern 9 leaves rows 0 and 3 full and removes a checkerboard of cells from
            // the middle two rows.
            mediumCombinations.Add(new int[,] // 9
            {
                { 1, 1 },
                { 1, 3 },
                { 1, 5 },
                { 2, 0 },
                { 2, 2 },
                { 2, 4 }
            });
            #endregion
            
            #region Generating Hard Combinations
            // Hard cells use rows 0 to 4 and columns 0 to 7, matching the 5-by-8 Hard grid and the
            // width 8 used when mirroring. A cell outside the grid would throw when the spawner
            // writes -1 to it.
            hardCombinations = new List<int[,]>();
            hardCombinations.Add(new int[0, 0]); // 0
            hardCombinations.Add(new int[,] // 1
            { 
                { 1, 3 },
                { 1, 4 },
                { 2, 1 },
                { 2, 2 },
                { 2, 3 },
                { 2, 4 },
                { 2, 5 },
                { 2, 6 },
                { 3, 3 },
                { 3, 4 }
            });
            hardCombinations.Add(new int[,] // 2
            { 
                { 0, 1 },
                { 0, 6 },
                { 1, 0 },
                { 1, 3 },
                { 1, 4 },
                { 1, 7 },
                { 2, 1 },
                { 2, 6 },
                { 3, 0 },
                { 3, 3 },
                { 3, 4 },
                { 3, 7 },
                { 4, 1 },
                { 4, 6 }
            });
            hardCombinations.Add(new int[,] // 3
            { 
                { 1, 0 },
                { 1, 2 },
                { 1, 5 },
                { 1, 7 },
                { 2, 0 },
                { 2, 2 },
                { 2, 5 },
                { 2, 7 }
            });
            hardCombinations.Add(new int[,] // 4
            { 
                { 0, 3 },
                { 0, 4 },
                { 1, 0 },
                { 1, 7 },
                { 2, 1 },
                { 2, 6 },
                { 3, 0 },
                { 3, 7 },
                { 4, 3 },
                { 4, 4 }
            });
            hardCombinations.Add(new int[,] // 5
            {
                { 0, 2 },
                { 0, 5 },
                { 1, 0 },
                { 1, 7 },
                { 2, 2 },
                { 2, 5 },
                { 3, 0 },
                { 3, 7 },
                { 4, 2 },
                { 4, 5 }
            });
            hardCombinations.Add(new int[,] // 6
            {
                { 0, 3 },
                { 0, 4 },
                { 1, 2 },
                { 1, 5 },
                { 2, 1 },
                { 2, 6 },
                { 3, 2 },
                { 3, 5 },
                { 4, 3 },
                { 4, 4 }
            });
            // Hard pattern 7 removes half of the 40 cells in a checkerboard, leaving 20 blocks.
            hardCombinations.Add(new int[,] // 7
            {
                { 0, 0 },
                { 0, 2 },
                { 0, 4 },
                { 0, 6 },
                { 1, 1 },
                { 1, 3 },
                { 1, 5 },
                { 1, 7 },
                { 2, 0 },
                { 2, 2 },
                { 2, 4 },
                { 2, 6 },
                { 3, 1 },
                { 3, 3 },
                { 3, 5 },
                { 3, 7 },
                { 4, 0 },
                { 4, 2 },
                { 4, 4 },
                { 4, 6 }
            });
            hardCombinations.Add(new int[,] // 8
            {
                { 0, 0 },
                { 0, 7 },
                { 1, 1 },
                { 1, 3 },
                { 1, 4 },
                { 1, 6 },
                { 2, 2 },
                { 2, 5 },
                { 3, 1 },
                { 3, 3 },
                { 3, 4 },
                { 3, 6 },
                { 4, 0 },
                { 4, 7 }
            });
            hardCombinations.Add(new int[,] // 9
            {
                { 0, 1 },
                { 0, 3 },
                { 0, 4 },
                { 0, 6 },
                { 2, 0 },
                { 2, 3 },
                { 2, 4 },
                { 2, 7 },
                { 4, 1 },
                { 4, 3 },
                { 4, 4 },
                { 4, 6 }
            });
            hardCombinations.Add(new int[,] // 10
            {
                { 0, 2 },
                { 0, 3 },
                { 1, 1 },
                { 1, 4 },
                { 2, 0 },
                { 2, 5 },
                { 2, 2 },
                { 2, 7 },
                { 3, 3 },
                { 3, 6 },
                { 4, 4 },
                { 4, 5 }
            });
            hardCombinations.Add(new int[,] // 11
            {
                { 0, 3 },
                { 0, 4 },
                { 1, 1 },
                { 1, 6 },
                { 2, 0 },
                { 2, 3 },
                { 2, 4 },
                { 2, 7 },
                { 3, 1 },
                { 3, 6 },
                { 4, 3 },
                { 4, 4 }
            });
            hardCombinations.Add(new int[,] // 12
            {
                { 0, 3 },
                { 0, 4 },
                { 1, 0 },
                { 1, 2 },
                { 1, 5 },
                { 1, 7 },
                { 3, 0 },
                { 3, 2 },
                { 3, 5 },
                { 3, 7 },
                { 4, 3 },
                { 4, 4 }
            });
            #endregion
            
            ResetAvailableCombinations();
        }

        /// Gets any random layout for the blocks and remove that pattern from the unshown patterns
        /// If there are no unshown patterns, the list is reset before picking
        public int[,] GetRandomLayout()
        {
            // Refilling only when the pool is empty means each pattern of the current difficulty
            // appears once per cycle. On Easy, 9 calls show patterns 0 to 8 in some order before
            // any of them repeats.
            if (unshownPaterns.Count <= 0)
                ResetAvailableCombinations();

            // Random.Range with int arguments excludes the upper bound, so this picks a valid
            // position in the pool. The value taken from that position is a pattern index.
            int randomBase = unshownPaterns[Random.Range(0, unshownPaterns.Count)];
            
            // Remove deletes by value. Each index appears only once in the pool, so exactly this
            // pattern is retired until the next reset.
            unshownPaterns.Remove(randomBase);

            // About half of the draws mirror the pattern left to right.
            bool flipArray = Random.Range(0.0f, 1.0f) >= 0.5f;

            // The width passed to ReverseArray in each case must equal that difficulty's column
            // count, or mirrored columns can fall outside the grid. With 6 columns, a cell in
            // column 1 moves to column 4.
            switch (ThBlockBreaker_Pointer.mainScript.difficulty)
            {
                case Difficulty.Easy:
                    if(flipArray)
                        ReverseArray(easyCombinations[randomBase], 4);
                    return easyCombinations[randomBase];
                case Difficulty.Medium:
                    if(flipArray)
                        ReverseArray(mediumCombinations[randomBase], 6);
                    return mediumCombinations[randomBase];
                case Difficulty.Hard:
                    if(flipArray)
                        ReverseArray(hardCombinations[randomBase], 8);
                    return hardCombinations[randomBase];
            }
            
            // Reached only for a difficulty outside the three cases, which is handled as Easy,
            // like the pool size in ResetAvailableCombinations.
            if(flipArray)
                ReverseArray(easyCombinations[randomBase], 4);
            
            return easyCombinations[randomBase];
        }
    }
}
