using UnityEngine;
using Control;

namespace Games.SlidePuzzle
{
    /// <summary>
    /// Moves the slide-puzzle cursor by keyboard or by hand sensor and reports a squeeze. Other
    /// code sets mustRelease, and it clears here once the squeeze ends, so one hold counts as one
    /// press.
    /// </summary>
    public class SlidePuzzlePlayer : MonoBehaviour
    {
        private bool keyboardMode = false;
        public bool squeezing;
        public bool mustRelease;
        private float _gainMultiplier = 1.2f;

        private float gain = 5f;

        private void Awake()
        {
            // Registers itself with a static field so other scripts can reach the cursor. Only one
            // of these should exist in a scene.
            SlidePuzzleLocationPointer.player = this;
        }

        private void Update()
        {
            MovePlayer();
        }

        private void MovePlayer()
        {
            if (keyboardMode)
            {
                //this whole part try to move the cursor around when using keyboard mode 

                var x = InputHelper.GetAxis("Horizontal") * gain;
                var y = InputHelper.GetAxis("Vertical") * gain;
                // Multiplying by deltaTime keeps keyboard speed steady whatever the frame rate, at
                // gain units per second.
                Vector3 newPos = transform.position + transform.right * (x * Time.deltaTime) + transform.up * (y * Time.deltaTime);
                transform.position = new Vector3(newPos.x, newPos.y, transform.position.z);
                squeezing = InputHelper.GetKey(KeyCode.X);
            }
            else
            {
                //this whole part moves the cursor around based on hand sensor
                float newPosX = LocationPointer.handMovementScript.filteredPosition.x * _gainMultiplier;
                float newPosY = LocationPointer.handMovementScript.filteredPosition.y * _gainMultiplier;

                //limit Y movement to constraints of arm strap
                if (newPosY > 0.85f)
                {
                    newPosY = 0.85f;
                }

                else if (newPosY < -0.85f)
                {
                    newPosY = -0.85f;
                }

                // now transform the cursor to that position
                transform.position = new Vector3(newPosX, newPosY, transform.position.z);
                squeezing = LocationPointer.handMovementScript.isForcePressed;
            }

            if (!squeezing)
            {
                mustRelease = false;
            }
        }
    }
}
