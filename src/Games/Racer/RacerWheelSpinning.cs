/*
 * Spins the wheel about its z axis at −(200 + 50 × platformSpeed) degrees per second, e.g. −450 at
 * speed 5, and not at all at speed 0.
 */
using UnityEngine;

namespace Games.Racer
{
    public class RacerWheelSpinning : MonoBehaviour
    {
        public RacerSpawnObjects spawn_script;

        private void Update()
        {
            float speed = spawn_script.platformSpeed;

            if (speed != 0)
            {
                speed = -(200f + (speed * 50f));
            }
            transform.Rotate(new Vector3(0, 0, speed) * Time.deltaTime);
        }
    }
}
