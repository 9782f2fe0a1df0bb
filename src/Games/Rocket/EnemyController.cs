/*
 * Drives an enemy that chases the package and then carries it to the nearest exit. Each unpaused
 * frame it walks toward the Package-tagged object. Overlapping the package clears the follow flag,
 * which switches the animator to carrying and sends the enemy toward the closest of EnemyExit1 to
 * EnemyExit11. PackageController dazes it or stops its following through the two setters. A
 * Destroyer trigger removes the enemy, and also the package when that is within 2 units.
 */
using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat poruszania się wroga w stronę paczki i ucieczki z nią do najbliższego wyjścia.
    /// </summary>
    public class EnemyController : MonoBehaviour
    {

        public void setDazzed(bool isDazzed)
        {
            dazzed = isDazzed;
        }

        public void setFollow(bool shouldFollow)
        {
            folow = shouldFollow;
        }

        private bool dazzed;
        private Transform alienEye;
        private Animator anim;
        private bool folow = true;

        // Start is called before the first frame update
        void Start()
        {
            anim = GetComponent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            if (RocketLocationPointer.mainScript.gamePaused) return;
            // Fallback target when no Package-tagged object exists: the lookup then throws, and
            // the empty catch leaves this point in place.
            Vector3 goodpos = new Vector3(10, 7, 0);
            try
            {
                goodpos = GameObject.FindGameObjectWithTag("Package").transform.position;
                goodpos.z = 0;
            }
            catch { }

            // Distance moved per frame, not scaled by frame time.
            float speed = 0.015f;

            // While dazed the enemy neither moves nor shows the carrying state.
            if (dazzed)
            {
                anim.SetBool("HasPackage", false);
                return;
            }

            if (!folow)
            {
                anim.SetBool("HasPackage", true);
            }

            if (folow)
            {
                transform.position = Vector3.MoveTowards(transform.position, goodpos, speed);
            }
            else
            {
                // Starts from (10,10,10) as the first candidate, and an exit replaces it only if
                // it is nearer. If every exit is farther than that point, the enemy heads for
                // (10,10,10) instead. For example, at the origin an exit at (3,0,0) (distance 3)
                // beats the candidate (about 17.3).
                Vector3 closerExit = new Vector3(10, 10, 10);
                for (int test = 1; test <= 11; ++test)
                {
                    if (Vector3.Distance(transform.position, GameObject.Find("EnemyExit" + test.ToString()).transform.position) < Vector3.Distance(transform.position, closerExit))
                    {
                        closerExit = GameObject.Find("EnemyExit" + test.ToString()).transform.position;
                    }
                }
                transform.position = Vector3.MoveTowards(transform.position, closerExit, 0.02f);
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.tag == "Destroyer")
            {
                try
                {
                    if (Vector3.Distance(transform.position, GameObject.FindGameObjectWithTag("Package").transform.position) < 2f)
                    {
                        Destroy(GameObject.FindGameObjectWithTag("Package"));
                    }
                }
                catch { }

                Destroy(gameObject);
            }
        }

        private void OnTriggerStay(Collider collider)
        {
            if (collider.gameObject.tag == "Package")
            {
                // Stays false every frame the package overlaps the enemy; leaving the overlap
                // restores chasing.
                folow = false;
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            if (collider.gameObject.tag == "Package")
            {
                folow = true;
            }
        }
    }
}
