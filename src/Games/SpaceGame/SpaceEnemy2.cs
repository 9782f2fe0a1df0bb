/*
 * Enemy whose path depends on SpaceMain.gameLevel: above level 6 it drifts right while sinking,
 * otherwise it falls straight down, both at 0.8 times the basic enemy rate. Leaving the play area,
 * being shot or ramming the player each decrement SpaceMain.numberOfEnemies2 and remove it.
 */
using UnityEngine;

namespace Games.SpaceGame
{
    public class SpaceEnemy2 : MonoBehaviour
    {

        Vector3 enemyPosition = new Vector3(0, 2, 0);

        public GameObject explosionAnimation;

        // Update is called once per frame
        void Update()
        {
            if (SpaceMain.gameLevel > 6) //Wenn move switch ... level mehr 6, dann gehen die von links nach rechts
            {
                // Direction (1, -0.15) gives about 6.7 units sideways per unit of descent, so it
                // usually exits through x > 3 before y < -1.8; either exit decrements the count.
                transform.Translate(new Vector3(1, -0.15f, 0) * 0.8f * SpaceMain.enemySpeed * Time.deltaTime * .3f);
                if ((transform.position.x > 3) || (transform.position.y < -1.8))
                {
                    SpaceMain.numberOfEnemies2--;
                    Destroy(gameObject);
                }
            }
            else //Und wenn nicht, gehen sie gerade nach unten
            {
                transform.Translate(new Vector3(0, -1, 0) * 0.8f * SpaceMain.enemySpeed * Time.deltaTime * .3f);
                if (transform.position.y < -1.8)
                {
                    SpaceMain.numberOfEnemies2--;
                    Destroy(gameObject);
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Laser hit stores code 1, consumes the laser and spawns the explosion at the enemy's
            // last position.
            if (other.gameObject.tag == "Laser")
            {
                SpaceMain.spaceCollisionTrigger = 1;
                Destroy(gameObject);
                SpaceMain.numberOfEnemies2--;
                Destroy(other.gameObject);
                
                Instantiate(explosionAnimation, transform.position, Quaternion.identity);
            }

            // Player collision stores code 2 instead and does not consume anything else.
            if (other.gameObject.tag == "Player")
            {
                SpaceMain.spaceCollisionTrigger = 2;
                Destroy(gameObject);
                SpaceMain.numberOfEnemies2--;
                Instantiate(explosionAnimation, transform.position, Quaternion.identity);
            }
        }
    }
}
