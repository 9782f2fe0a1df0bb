/*
 * Basic enemy that falls straight down at SpaceMain.enemySpeed * 0.3 units per second and keeps
 * the static SpaceMain.numberOfEnemies1 count in step by decrementing it when it leaves below y =
 * -1.8, is shot, or rams the player.
 */
using UnityEngine;

namespace Games.SpaceGame
{
    public class SpaceEnemy1 : MonoBehaviour
    {
        Vector3 enemyPosition = new Vector3(0, 2, 0);

        public GameObject explosionAnimation;

        // Update is called once per frame
        void Update()
        {
            //Bewegung nach unten
            transform.Translate(new Vector3(0, -1, 0) * SpaceMain.enemySpeed * Time.deltaTime * .3f);

            //Destroy
            if (transform.position.y < -1.8f)
            {
                SpaceMain.numberOfEnemies1--;
                Destroy(gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "Laser")
            {
                // A laser hit stores code 1, consumes the laser and spawns the explosion; Destroy
                // takes effect at the end of the frame, so transform.position is still valid for
                // Instantiate.
                SpaceMain.spaceCollisionTrigger = 1;
                Destroy(gameObject);
                SpaceMain.numberOfEnemies1--;
                Destroy(other.gameObject);
                Instantiate(explosionAnimation, transform.position, Quaternion.identity);
            }

            if (other.gameObject.tag == "Player")
            {
                // Ramming the player stores code 2 and leaves the player object itself in place.
                SpaceMain.spaceCollisionTrigger = 2;
                Destroy(gameObject);
                SpaceMain.numberOfEnemies1--;
                Instantiate(explosionAnimation, transform.position, Quaternion.identity);
            }
        }
    }
}
