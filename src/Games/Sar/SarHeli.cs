/*
 * Reports what the helicopter cursor is over as a code read through GetCollision: 0 over the
 * helipad, 1 over a swimmer while nearly still, and -1 after leaving any trigger.
 */
using UnityEngine;


namespace Games.Sar
{
    public class SarHeli : MonoBehaviour
    {
        int collisionPoint = -1;
        private int oldTime;
        public Vector2 heliVelocity { get; set; }

        public int GetCollision()
        {
            return collisionPoint;
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnTriggerStay2D(Collider2D other)
        {
            switch (other.tag)
            {
                case "Point0":
                {
                    collisionPoint = 0;
                    break;
                }
                case "Swimmer":
                {
                    // A pass over a swimmer counts only while heliVelocity's magnitude is at most
                    // 0.05, so flying over at speed leaves the code unchanged.
                    if (heliVelocity.magnitude <= 0.05)
                        collisionPoint = 1;
                    break;
                }
                default:
                {
                    break;
                }
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            // Leaving any trigger clears the code, and a trigger that is still overlapped sets it
            // again on its next stay callback.
            collisionPoint = -1;
        }
    }
}
