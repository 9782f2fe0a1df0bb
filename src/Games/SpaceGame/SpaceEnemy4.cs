/*
 * Four-hit enemy that falls straight down at 0.4 times the basic enemy rate regardless of level.
 * Each laser hit lowers shoots and swaps to a more damaged sprite until the fourth destroys it;
 * exits, kills and player collisions each decrement SpaceMain.numberOfEnemies4.
 */
using UnityEngine;

namespace Games.SpaceGame
{
    public class SpaceEnemy4 : MonoBehaviour
    {
        Vector3 enemyPosition = new Vector3(0, 2, 0);
        public GameObject explosionAnimation;

        /// <summary>
        /// Remaining laser hits, starting at 4; the sprite shown after a hit is enemy4Sprites[4 -
        /// shoots].
        /// </summary>
        int shoots = 4;

        //sprites
        public Sprite[] enemy4Sprites = new Sprite[4];

        // Update is called once per frame
        void Update()
        {
            //Bewegung nach unten
            transform.Translate(new Vector3(0, -1, 0) * 0.4f * SpaceMain.enemySpeed * Time.deltaTime * .3f);

            //Destroy
            if (transform.position.y < -1.8f)
            {
                SpaceMain.numberOfEnemies4--;
                Destroy(gameObject);
            }
        }
        
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Laser")
            {
                SpaceMain.spaceCollisionTrigger = 1;
                Destroy(other.gameObject);
                // Trace: hit one leaves 3 and shows sprite 1, hits two and three show sprites 2
                // and 3, and the fourth leaves 0, reaching the else branch that explodes the
                // enemy.
                shoots--;
                if (shoots == 3)
                {
                    gameObject.GetComponentInChildren<SpriteRenderer>().sprite = enemy4Sprites[1];
                }
                else if (shoots == 2)
                {
                    gameObject.GetComponentInChildren<SpriteRenderer>().sprite = enemy4Sprites[2];
                }
                else if (shoots == 1)
                {
                    gameObject.GetComponentInChildren<SpriteRenderer>().sprite = enemy4Sprites[3];
                }
                else
                {
                    Destroy(gameObject);
                    SpaceMain.numberOfEnemies4--;
                    Instantiate(explosionAnimation, transform.position, Quaternion.identity);
                }
            }

            // Ramming the player ends the enemy at once with code 2, skipping the hit count.
            if (other.gameObject.tag == "Player")
            {
                SpaceMain.spaceCollisionTrigger = 2;
                Destroy(gameObject);
                SpaceMain.numberOfEnemies4--;
                Instantiate(explosionAnimation, transform.position, Quaternion.identity);
            }
        }
    }
}
