/*
 * Runs the package's life: it grows in, follows whichever rocket or enemy holds it, and shrinks
 * away when delivered. Trigger callbacks set the playerHit and enemyHit flags and the enemy
 * reference, and Update resolves them in a fixed priority. An enemy grab comes first, then a
 * player carry. A player who holds on while an enemy has the package for over a second dazes that
 * enemy for 3 seconds. A chosen planet calls startDestroying. destroyPackage then shrinks the
 * package, awards score, respawns planets and sends the enemy toward an exit.
 */
using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat poruszania z paczka i zmniejszania jej po dostarczeniu, prócz tego inicjowane prefaby są obiektami na scenie.
    /// </summary>
    public class PackageController : MonoBehaviour
    {

        // flags
        private bool playerHit;
        private bool enemyHit;
        private bool enemyIsDazzed;
        private bool destroying;

        private bool autograsping;

        // object references
        private GameObject playerRocket;
        private GameObject enemy;

        // timers
        private float timeDazzedLeft;
        private float timeEnemyTook;

        void Update()
        {
            if (RocketLocationPointer.mainScript.gamePaused) return;
            autograsping = !RocketLocationPointer.mainScript.forceEnabled;
            // Only the plain package survives below level 6, so colored package clones remove
            // themselves; RocketMain sets the level to 8 only on Hard.
            if (gameObject.name != "PackagePrefab(Clone)" && RocketMain.gameLevel < 6)
            {
                Destroy(gameObject);
            }

            playerRocket = GameObject.FindGameObjectWithTag("Player");

            if (destroying)
            {
                destroyPackage();
            }
            else
            {
                increaseScale();
            }

            // Requires both flags and more than 1 second since the enemy's trigger entry set
            // timeEnemyTook to 1. The enemy then loses the package and is dazed for 3 seconds.
            if (enemyHit && playerHit && timeEnemyTook < 0)
            {
                enemyHit = false;
                enemyIsDazzed = true;
                GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyController>().setDazzed(true);
                timeDazzedLeft = 3f;
            }
            else if (enemyHit)
            {
                Transform enemyTransform = enemy.transform;
                enemyTransform.position = new Vector3(enemyTransform.position.x, enemyTransform.position.y, 0);
                // A lerp factor of 10 times frame time closes about a sixth of the remaining gap
                // each frame at 60 frames per second.
                transform.position = Vector3.Lerp(transform.position, enemyTransform.position, Time.deltaTime * 10f);
            }
            else if (playerHit)
            {
                // The player keeps the package only while grabbing is automatic or the squeeze is
                // held; letting go drops it.
                if (autograsping || RocketLocationPointer.mainScript.squeezing)
                {
                    Transform playerTransform = playerRocket.transform;
                    playerTransform.position = new Vector3(playerTransform.position.x, playerTransform.position.y, 0);
                    transform.position = Vector3.Lerp(transform.position, playerTransform.position, Time.deltaTime * 10f);
                }
                else
                {
                    playerHit = false;
                }
            }

            if (timeDazzedLeft > 0)
            {
                timeDazzedLeft -= Time.deltaTime;
            }
            else
            {
                // Once the timer runs out, the enemy is un-dazed on every frame; the catch covers
                // the case of no enemy.
                enemyIsDazzed = false;

                try
                {
                    GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyController>().setDazzed(false);
                }
                catch { }
            }

            timeEnemyTook -= Time.deltaTime;
        }

        private void OnTriggerStay(Collider collider)
        {
            if (collider.gameObject.tag == "Player")
            {
                if (autograsping || RocketLocationPointer.mainScript.squeezing)
                {
                    // Any rocket can take the plain package; a colored package needs a rocket and
                    // a package of the same color present.
                    if (GameObject.Find("PackagePrefab(Clone)"))
                    {
                        playerHit = true;
                    }
                    else if (GameObject.Find("RedRocketPrefab(Clone)") && GameObject.Find("RedPackagePrefab(Clone)"))
                    {
                        playerHit = true;
                    }
                    else if (GameObject.Find("BlueRocketPrefab(Clone)") && GameObject.Find("BluePackagePrefab(Clone)"))
                    {
                        playerHit = true;
                    }
                }
            }

            if (collider.gameObject.tag == "Enemy")
            {
                if (!enemyIsDazzed)
                {
                    enemyHit = true;
                    // An enemy grab cancels a delivery already in progress.
                    destroying = false;
                    enemy = collider.gameObject;
                }
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.tag == "Enemy")
            {
                timeEnemyTook = 1f;
            }

            if (collider.tag == "Destroyer")
            {
                Destroy(gameObject);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            if (collider.tag == "Player")
            {
                if (enemyHit)
                {
                    playerHit = false;
                }
            }
        }

        private void increaseScale()
        {
            // Grows by 0.04 per frame and stops just past 1.
            if (transform.localScale.x <= 1)
            {
                transform.localScale += new Vector3(0.04f, 0.04f, 0.04f);
            }
        }

        public void destroyPackage()
        {
            destroying = true;
            // Once the scale reaches 0.1 or less, the delivery pays 15 points, respawns the
            // planets and plays the hit sound. Destroy takes effect at the end of the frame, so
            // the shrink and the enemy call below still run this frame.
            if (transform.localScale.x <= 0.1f)
            {
                Destroy(gameObject);
                RocketLocationPointer.mainScript.AddScore(15);
                var spawner = GameObject.Find("SpawnControler").GetComponent<PlanetsSpawner>();
                spawner.Spawn();
                destroying = false;
                RocketLocationPointer.mainScript.PlayHitSound();
            }

            try
            {
                // On every shrinking frame, tells the enemy to stop chasing and head for an exit.
                GameObject.FindGameObjectWithTag("Enemy").GetComponent<EnemyController>().setFollow(false);
            }
            catch { }

            transform.localScale -= new Vector3(0.04f, 0.04f, 0.04f);
        }

        /// <summary>
        /// Called by the chosen planet on contact; the next Update then begins shrinking.
        /// </summary>
        public void startDestroying()
        {
            destroying = true;
        }
    }
}
