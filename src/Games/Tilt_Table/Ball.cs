/*
 * Tracks the tilt-table ball's hole state through trigger tags: entering "E1" sets touchedHole and
 * leaving "L1" clears it, until hasFallen is set.
 */
using System.Collections;
using Control;
using UnityEngine;

namespace Games.Tilt_Table
{
    /// <summary>
    /// Tilt game ball script.
    /// </summary>
    public class Ball : MonoBehaviour
    {
        /// <summary>
        /// When false, TiltController.FixBallPosition pins the ball's height on the table.
        /// </summary>
        public bool touchedHole;

        public bool hasFallen;
    
        private void OnTriggerEnter(Collider other)
        {
            if (!hasFallen && other.tag == "E1")
            {
                touchedHole = true;
            }

            // A "Dead" trigger marks the ball as fallen and turns off its collider; after 0.5 s
            // the controller replaces the ball at the spawn point.
            if (other.tag == "Dead")
            {
                hasFallen = true;
                touchedHole = true;
                GetComponent<SphereCollider>().enabled = false;
                StartCoroutine(DelayedRespawn());
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!hasFallen && other.tag == "L1")
            {
                touchedHole = false;
            }
        }

        private IEnumerator DelayedRespawn()
        {
            yield return new WaitForSeconds(0.5f);
            TiltTableLocationPointer.controller.Reset();
        }
    }
}
