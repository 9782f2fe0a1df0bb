using Control;
using UnityEngine;

namespace Games.Snowball
{
    /// <summary>
    /// A ground animal that walks, pauses to sniff every 5 seconds starting at 4 seconds, and is
    /// destroyed after 30 seconds.
    /// </summary>
    public class AnimalScript : MonoBehaviour
    {
        private bool isLeft = true;
        private bool isWalking = true;
        private bool dead = false;
        public float speed = 0.0f;

        // Use this for initialization
        void Start()
        {
            dead = false;
            Invoke("startSniffing", 4);
            Invoke("selfDestruct", 30);
        }

        // Update is called once per frame
        void Update()
        {
            if (isWalking && !dead)
            {
                if (isLeft)
                {
                    transform.position += Vector3.right * speed * Time.deltaTime;//walk to the right
                }
                else
                {
                    transform.position -= Vector3.right * speed * Time.deltaTime;//walk to the left
                }
            }
        }

        public void isLeftSite(bool site)
        {
            isLeft = site;
        }

        /// <summary>
        /// Toggles walking. When it stops, it schedules itself again so walking resumes after 1.3
        /// seconds.
        /// </summary>
        void stopWalking()
        {
            isWalking = !isWalking;
            if (!isWalking)
            {
                Invoke("stopWalking", 1.3f);
            }
        }

        void startSniffing()
        {
            stopWalking();
            transform.GetComponent<Animator>().SetTrigger("sniff");
            Invoke("startSniffing", 5);
        }

        void selfDestruct()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Halts movement and keeps further snowballs from scoring it; the sniff and destroy
        /// timers keep running.
        /// </summary>
        public void setDead()
        {
            dead = true;
        }

        public bool getDead()
        {
            return dead;
        }

    }
}
