/*
 * Two-hit enemy: below level 7 it falls straight down, above level 6 it drifts left while sinking,
 * mirroring SpaceEnemy2. The first laser hit swaps its sprite to the damaged one, the second
 * destroys it; any exit, kill or player collision decrements SpaceMain.numberOfEnemies3.
 */
using UnityEngine;

namespace Games.SpaceGame
{
    public class SpaceEnemy3 : MonoBehaviour
    {
        Vector3 enemyPosition = new Vector3(0, 2, 0);

        public GameObject explosionAnimation;

        /// <summary>
        /// Remaining laser hits: 2 at spawn, 1 after the first hit shows enemy3Sprites[1], and 0
        /// after the second destroys the enemy.
        /// </summary>
        int shoots = 2;

        //sprites
        public Sprite[] enemy3Sprites = new Sprite[2];

        // Update is called once per frame
        void Update()
        {
            // Above level 6 it drifts left.
            if (SpaceMain.gameLevel > 6) //Wenn über Level 6, so gehen sie von rechts nach links
            {
                // Negative x drift with -0.15 sinking, so the left exit at x < -3 mirrors
                // SpaceEnemy2's x > 3.
                transform.Translate(new Vector3(-1, -0.15f, 0) * 0.8f * SpaceMain.enemySpeed * Time.deltaTime * .3f);
                if (transform.position.x < -3 || transform.position.y < -1.8)
                {
                    SpaceMain.numberOfEnemies3--;
                    Destroy(gameObject);
                }
            }
            else //ansonsten gerade nach unten
            {
                transform.Translate(new Vector3(0, -1, 0) * 0.8f * SpaceMain.enemySpeed * Time.deltaTime * .3f);

                //Destroy
                if (transform.position.y < -1.8f)
                {
                    SpaceMain.numberOfEnemies3--;
                    Destroy(gameObject);
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Laser")
            {
                SpaceMain.spaceCollisionTrigger = 1;
                Destroy(other.gameObject);
                // Each hit stores code 1 and consumes the laser even when the enemy survives;
                // trace: 2 to 1 changes the sprite, 1 to 0 falls to the else branch and explodes.
                shoots--;
                if (shoots == 1)
                {
                    gameObject.GetComponentInChildren<SpriteRenderer>().sprite = enemy3Sprites[1];
                }
                else
                {
                    Destroy(gameObject);
                    SpaceMain.numberOfEnemies3--;
                    Instantiate(explosionAnimation, transform.position, Quaternion.identity);
                }
            }

            // A player collision destroys it whatever hits remain, storing code 2.
            if (other.gameObject.tag == "Player")
            {
                SpaceMain.spaceCollisionTrigger = 2;
                Destroy(gameObject);
                SpaceMain.numberOfEnemies3--;
                Instantiate(explosionAnimation, transform.position, Quaternion.identity);
            }
        }
    }
}
