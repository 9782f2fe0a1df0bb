/*
 * Garbage piece that, once started, takes its lifetime from the controller's difficulty and picks
 * random spin rates. While not collected it spins, moves from its spawn depth toward z = 0 and
 * counts time; after GARBAGE_TIME it sinks back in +z, and once past z = 1 it reports a miss to
 * SupMain and destroys itself. SupPlayer calls SetCollected(true), which freezes all of this.
 */
using UnityEngine;

namespace Games.Sup
{
    public class SupObject : MonoBehaviour
    {
        private float rot_speed_x = 1f, rot_speed_y = 1f, rot_speed_z = 1f;
        private float speed_up = .7f;
        /// <summary>
        /// Lifetime in seconds before sinking; the default 12 remains only for a difficulty outside
        /// the three cases in Start.
        /// </summary>
        private float GARBAGE_TIME = 12;

        private float timer;
        private bool collected;
        private bool start_sinking;

        public SupMain mainScript { get; set; }
        
        // Use this for initialization
        void Start()
        {
            switch (mainScript.difficulty)
            {
                case Difficulty.Easy:
                    GARBAGE_TIME = 10f;
                    break;
                case Difficulty.Medium:
                    GARBAGE_TIME = 7f;
                    break;
                case Difficulty.Hard:
                    GARBAGE_TIME = 4f;
                    break;
            }
            // Spin rates in degrees per second per axis, each drawn from 0.1 to 6.
            rot_speed_x = Random.Range(.1f, 6f);
            rot_speed_y = Random.Range(.1f, 6f);
            rot_speed_z = Random.Range(.1f, 6f);
        }

        // Update is called once per frame
        void Update()
        {

            if (!collected)
            {
                transform.eulerAngles += new Vector3(rot_speed_x * Time.deltaTime,
                    rot_speed_y * Time.deltaTime, rot_speed_z * Time.deltaTime);
                if (transform.position.z > 0)
                {
                    // From the spawn depth 0.5 at 0.7 units per second it reaches z = 0 after
                    // about 0.71 s; the clamp below keeps it from overshooting past 0.
                    transform.position = new Vector3(transform.position.x, transform.position.y,
                        transform.position.z - speed_up * Time.deltaTime);
                    if (transform.position.z < 0)
                        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
                }
                // The timer advances only while uncollected, and the sinking branch also requires
                // !collected, so a collected object neither ages nor sinks.
                timer += Time.deltaTime;
            }

            if (timer > GARBAGE_TIME)
                start_sinking = true;

            if ((start_sinking) && (!collected))
            {
                // Sinks at 4 * 0.7 = 2.8 units per second, so from z = 0 it passes 1 after about
                // 0.36 s.
                transform.position = new Vector3(transform.position.x, transform.position.y,
                    transform.position.z + 4 * speed_up * Time.deltaTime);
                if (transform.position.z > 1f)
                {
                    mainScript.ObjectMissed();
                    Destroy(gameObject);
                }
            }
        }

        public void SetCollected(bool value)
        {
            collected = value;
        }
    }
}
