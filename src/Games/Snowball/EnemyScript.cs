/*
 * An enemy walks along x to a slot picked by setXYPos, then turns toward the camera, locks in
 * place and throws snowballs at it. It runs on a chain of WaitTimer coroutines: "destination"
 * starts "attack", each "attack" schedules the next, and after more than five throws it schedules
 * "getaway", which plays the death animation and destroys the enemy. Update, the coroutines and
 * the public setters all share the walk, dead and hatOn flags. OnDestroy hands the slot back to
 * SpawnEnemyScript so it can be used again.
 */
using System.Collections;
using System.Collections.Generic;
using Control;
using UnityEngine;

namespace Games.Snowball
{
    public class EnemyScript : MonoBehaviour
    {
        public float speed = 0.0f;
        public float force = 0.0f;
        public GameObject snowball;
        public GameObject shootingHandPos;

        private bool walk = true;
        private bool leftSide = false;
        private bool hatOn = false;
        private Animator anim;
        /// <summary>
        /// Three rows of five x targets. posY picks the row and posX the column, at index
        /// posY*5+posX. For example, posY=1 and posX=3 give index 8, which is 4f. Values outside
        /// 0..4 and 0..2 would index out of range.
        /// </summary>
        private float[] walkTo = new float[] { -13f, -5f, 0f, 7f, 14f,
                                               -8f, -4f, 0.5f, 4f, 8f,
                                               -4f, -2f, 0.5f, 2.5f, 5f }; //x places (left and right) for the z planes
        private int posX;
        private int posY;
        private bool dead = false;
        private int attackCount = 0;


        // Use this for initialization
        void Start()
        {
            hatOn = true;
            anim = GetComponent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            if (walk && !dead)
            {
                var pos = transform.position;

                // Both posX and posY must be set by setXYPos before the first Update that walks.
                float newX = walkTo[posY * 5 + posX];
                var newPos = new Vector3(newX, pos.y, pos.z);

                // Once the enemy is within 0.1 of the target, walk is cleared, so this branch, and
                // the "destination" coroutine, run only once per arrival.
                if (Mathf.Abs(pos.x - newPos.x) > 0.1f) //"error margin"
                {
                    transform.position = Vector3.MoveTowards(pos, newPos, Time.deltaTime * speed);
                }
                else
                {
                    walk = false;
                    StartCoroutine(WaitTimer(0, "destination"));
                }
            }
        }

        public void setSide(bool isLeft)
        {
            leftSide = isLeft;
        }

        public void setWalk(bool isWalking)
        {
            walk = isWalking;

        }

        public void setDead()
        {
            dead = true;


        }

        public bool getDead()
        {
            return dead;

        }

        /// <summary>
        /// Acts only the first time, because hatOn is set back to true only in Start. It pauses
        /// walking for 1.7 s if the enemy is still on its way.
        /// </summary>
        public void setHatOff()
        {
            if (hatOn)
            {
                hatOn = false;
                StartCoroutine(WaitTimer(1.7f, "walkHatShoot"));
            }
        }

        public bool getHatOff()
        {
            // Returns true while the hat is still on and false after setHatOff.
            return hatOn;
        }

        /// <summary>
        /// Every step is skipped if the enemy is already dead when the coroutine starts. The time
        /// argument is used only by "attack" and "walkHatShoot".
        /// </summary>
        IEnumerator WaitTimer(float time, string reason)
        {
            if (!dead)
            {
                switch (reason)
                {
                    case "destination":
                        walk = false;
                        anim.SetTrigger("stopped");
                        anim.SetBool("walking", false); ;
                        var target = GameObject.FindGameObjectWithTag("MainCamera").transform;
                        // Faces the camera in the horizontal plane only, then turns a further 90
                        // degrees about the vertical axis.
                        transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
                        transform.rotation *= Quaternion.Euler(0.0f, 90.0f, 0.0f);
                        // Freezing the rigidbody stops physics from nudging the enemy off its spot
                        // while it attacks.
                        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
                        // Random.Range with ints returns 3..9, so the first throw comes 3 to 9
                        // whole seconds after arrival.
                        StartCoroutine(WaitTimer(Random.Range(3, 10), "attack"));
                        break;
                    case "attack":
                        yield return new WaitForSeconds(time);
                        attackCount++;
                        anim.SetTrigger("shouldAttack");
                        // The throw comes one second after the trigger. enemyAttack checks dead
                        // again, so a kill in that second cancels it.
                        Invoke("enemyAttack", 1);
                        // attackCount has already been incremented, so the sixth throw is the
                        // last. It is followed 5 to 9 s later by the getaway.
                        if (attackCount > 5)
                        {
                            StartCoroutine(WaitTimer(Random.Range(5, 10), "getaway"));
                        }
                        else
                        {
                            StartCoroutine(WaitTimer(Random.Range(3, 10), "attack"));
                        }
                        break;
                    case "walkHatShoot":
                        // Pauses only while walking, then resumes after the given time.
                        if (walk)
                        {
                            walk = false;
                            yield return new WaitForSeconds(time);
                            walk = true;
                        }
                        break;
                    case "getaway":
                        if (!dead) //do not run if already killed
                        {
                            anim.SetBool("dead", true);
                            anim.SetTrigger("killed");
                            walk = false;
                            dead = true;
                            // dead is set before Destroy, so any "attack" coroutine still waiting
                            // does nothing once it wakes.
                            Destroy(gameObject, 2f);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        public void setXYPos(int x, int y)
        {
            posX = x;
            posY = y;
        }



        void enemyAttack()
        {
            if (!dead)
            {
                // Aims from the hand to a point one unit below the camera. The vector is not
                // normalized, so the force grows with distance.
                var target = Camera.main.transform.position - shootingHandPos.transform.position - new Vector3(0.0f, 1.0f, 0.0f);
                GameObject snowballObject = Instantiate(snowball, shootingHandPos.transform.position, Quaternion.identity);
                snowballObject.GetComponent<Rigidbody>().AddForce(target * force);
            }
        }

        void OnDestroy()
        {
            // Spawners may no longer exist while the scene is being torn down; in that case the
            // slot is not released.
            if (GameObject.Find("Spawners") != null)
            {
                GameObject.Find("Spawners").GetComponent<SpawnEnemyScript>().releaseSpot(posX, posY);
            }
        }
    }
}
