/*
 * Spawns ground enemies every 3 to 5 seconds into a 3-by-5 grid. The grid has three lanes chosen
 * from the spawn point and five random columns. A cell is taken only if it is free and no occupied
 * cell lies between it and the side the enemy enters from. Occupancy and the enemy count stay in
 * step through releaseSpot. Nothing spawns until setNumOfAllowedEnemies raises the limit above
 * zero.
 */
using UnityEngine;

namespace Games.Snowball
{
    public class SpawnEnemyScript : MonoBehaviour
    {
        public GameObject[] spawnPoints;
        public GameObject[] enemies;

        /// <summary>
        /// Indexed [lane, column]; 1 marks an occupied cell and 0 a free one.
        /// </summary>
        private int[,] enemiesPositionMatrix = new int[3, 5];

        private int enemy;
        private int spawn;
        private int posX, posY;
        private int numOfEnemies;
        private int allowedNumOfEnemies;

        void Start()
        {
            SpawnGroundEnemy();
        }

        void SpawnGroundEnemy()
        {
            int count = 0;
            bool valid = false;

            while (!valid && numOfEnemies < allowedNumOfEnemies)
            {
                enemy = Random.Range(0, enemies.Length);
                spawn = Random.Range(0, spawnPoints.Length);
                posX = Random.Range(0, 5);
                // Spawn points 0–2 and 3–5 map onto the same three lanes through the modulo, the
                // lower group entering from column 0 and the higher from column 4.
                posY = spawn % 3;
                bool pathClear = true;

                if (enemiesPositionMatrix[posY, posX] == 0)
                {
                    if(spawn < 3)
                    {
                        // Enemies from the low spawn points scan columns 0 up to posX−1; any
                        // occupied one blocks the path, so posX = 3 needs columns 0, 1 and 2
                        // empty.
                        for (int i = 0; i < posX; i++)
                        {
                            if (enemiesPositionMatrix[posY, i] == 1)
                            {
                                pathClear = false;
                            }
                        }

                        if (pathClear)
                        {
                            valid = true;
                        }
                    }

                    else
                    {
                        for (int i = 4; i > posX; i--)
                        {
                            if (enemiesPositionMatrix[posY, i] == 1)
                            {
                                pathClear = false;
                            }
                        }

                        if (pathClear)
                        {
                            valid = true;
                        }
                    }
                }

                // Caps the search at 102 random attempts per call; if none succeeds, valid stays
                // false and this round spawns nothing.
                if(count > 100)
                {
                    break;
                }
                count++;

            }

            if (valid)
            {
                enemiesPositionMatrix[posY, posX] = 1;

                GameObject monster = Instantiate(enemies[enemy], spawnPoints[spawn].transform.position,
                    transform.rotation * Quaternion.Euler(0f, spawn < 3 ? 180 : 0, 0f), transform);

                EnemyScript enemyScript = monster.GetComponent<EnemyScript>();
                enemyScript.setSide(spawn < 3 ? true : false);
                enemyScript.setXYPos(posX, posY);

                numOfEnemies++;
            }

            // The integer overload of Random.Range gives 3, 4 or 5 seconds, and the next attempt
            // is scheduled whether or not this one spawned.
            int sec = Random.Range(3, 6);
            Invoke("SpawnGroundEnemy", sec);
        }

        /// <summary>
        /// Frees the cell given as column x and lane y and lowers the live count, making room for
        /// the next spawn.
        /// </summary>
        public void releaseSpot(int x, int y)
        {
            enemiesPositionMatrix[y, x] = 0;
            numOfEnemies--;
        }

        public void setNumOfAllowedEnemies(int num) { allowedNumOfEnemies = num; }

    }
}
