/*
 * Moves the player's rocket from RocketMain's input position and keeps it upright relative to the
 * Planet-tagged object. Triggers handle comet hits, landing on a planet, which toggles the idle
 * animation and the grounded flag, and standing on the rocket-change platform. While grounded, the
 * position is written in FixedUpdate instead of Update.
 */
using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry przybliżony jest tylko schemat poruszania się rakietki oraz jej łączenie się z planetami, prócz tego inicjowane prefaby są obiektami na scenie.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {

        public float moveSpeed = 3f;
        public float thrust = 20f;

        public GameObject explosion;

        private Vector3 moveDir;

        private bool grounded;

        Animator animator;

        int changeRocketClick;

        float initTime;

        private bool autograsping;

        void Start()
        {
            autograsping = !RocketLocationPointer.mainScript.forceEnabled;
            changeRocketClick = 0;
            animator = GetComponent<Animator>();
            initTime = 0f;
        }

        void Update()
        {
            if (!grounded)
            {
                // Maps the input position to the scene: an input of (0.5, -1) puts the rocket at
                // (3, -3.2, 0).
                transform.position = new Vector3((6 * RocketLocationPointer.mainScript.position.x), (3.2f * RocketLocationPointer.mainScript.position.y), 0);
            }

            // A swap needs the rocket on the platform, initTime above 2 and automatic grabbing.
            // RocketMain then creates the next rocket and this one is removed.
            if (changeRocketClick == 1 && initTime > 2 && autograsping)
            {
                changeRocketClick = 0;
                GameObject.Find("ScriptHolder").GetComponent<RocketMain>().changeRocket();
                Destroy(gameObject);
            }
        }

        private void LateUpdate()
        {

            // The vector runs from the planet to the rocket, so the rocket's up axis turns to
            // point away from the planet, easing in at 10 times frame time.
            Vector3 toCenter = (transform.position - GameObject.FindGameObjectWithTag("Planet").transform.position).normalized;
            Quaternion targetRotation = Quaternion.FromToRotation(transform.up, toCenter) * transform.rotation;
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 10f * Time.deltaTime);
        }

        private void FixedUpdate()
        {
            if (grounded)
            {
                transform.position = new Vector3((6 * RocketLocationPointer.mainScript.position.x), (3.2f * RocketLocationPointer.mainScript.position.y), 0);
            }


        }
        private void OnTriggerEnter(Collider collider)
        {
            if (collider.tag == "Comet")
            {
                RocketLocationPointer.mainScript.AddScore(10);
                // Each comet hit adds 10 points and parents an explosion to the rocket, offset 5
                // units lower on z.
                Instantiate(explosion, transform.position + new Vector3(0, 0, -5), transform.rotation, transform);

                // A package within 0.6 units is lost along with the comet hit.
                if (Vector3.Distance(transform.position, GameObject.FindGameObjectWithTag("Package").transform.position) < 0.6f)
                {
                    Destroy(GameObject.FindGameObjectWithTag("Package"));
                }
            }

            if (collider.tag == "Planet")
            {
                animator.SetBool("isIdle", true);
                grounded = true;
            }

            if (collider.tag == "Platform")
            {
                // Cleared again on leaving the platform, so the check in Update sees it only
                // during the overlap.
                changeRocketClick = 1;
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            if (collider.tag == "Planet")
            {
                animator.SetBool("isIdle", false);
                grounded = false;
            }

            if (collider.tag == "Platform")
            {
                changeRocketClick = 0;
            }
        }
    }
}
