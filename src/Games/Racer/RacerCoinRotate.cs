/*
 * Spins the object about its own vertical axis at 100 degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

namespace Games.Racer
{
    public class RacerCoinRotate : MonoBehaviour
    {
        private float rotation_speed = 100f;

        void Update()
        {
            transform.Rotate(0, rotation_speed * Time.deltaTime, 0, Space.Self);
        }
    }
}
