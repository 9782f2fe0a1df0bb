/*
 * Holds the rocket's local scale at exactly 1 on every axis each frame; the same Update also holds
 * a pulsing scale animation gated by a flag.
 */
using UnityEngine;

namespace Games.Rocket
{
    /// <summary>
    /// Do podstawowej gry nie będą potrzebne takie animacje, chodzi o nie wchodzić.
    /// </summary>
    public class ChangeRocketController : MonoBehaviour
    {
        private bool shouldAnimate = false;
        /// <summary>
        /// Direction of the pulse: true grows the scale and false shrinks it, flipped at the 1 and
        /// 1.15 bounds in steps of 0.005 per frame.
        /// </summary>
        private bool inflate = false;

        // Update is called once per frame
        void Update()
        {
            shouldAnimate = false;
            if (shouldAnimate)
            {
                if (transform.localScale.x >= 1.15f)
                {
                    inflate = false;
                }

                if (transform.localScale.x <= 1f)
                {
                    inflate = true;
                }

                if (inflate)
                {
                    transform.localScale += new Vector3(0.005f, 0.005f, 0.005f);
                }
                else
                {
                    transform.localScale -= new Vector3(0.005f, 0.005f, 0.005f);
                }
            }
            else
            {
                // Snaps straight back to 1, dropping any partial pulse.
                transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
}
