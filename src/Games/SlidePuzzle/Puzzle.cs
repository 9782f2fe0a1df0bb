/*
 * Decides when a slide-puzzle button counts as answered, and displays the number it is given.
 * Update runs one of two modes each frame. In the force mode, a squeeze while the player overlaps
 * an enabled button answers it. In the other mode, the player must stay on it for more than one
 * second. The result is read through getAnsweredStatus. The trigger callbacks and setEnabled
 * maintain the shared triggerOn, count and answered state.
 */
using TMPro;
using UnityEngine;

namespace Games.SlidePuzzle
{
    public class Puzzle : MonoBehaviour
    {
        /// <summary>
        /// Set on every physics step while something overlaps the trigger, and cleared on exit or
        /// by setEnabled.
        /// </summary>
        private bool triggerOn;
        private float count;
        public bool puzzle_enabled;
        private bool answered;

        [SerializeField] private TextMeshProUGUI _numberText;

        void Update()
        {
            //if using joint force method
            if (Control.LocationPointer.handMovementScript.forceEnabled)
            {
                //check if puzzle enabled, we are squeezing, and not already set for release
                if (puzzle_enabled == true && triggerOn == true && SlidePuzzleLocationPointer.player.squeezing == true && !SlidePuzzleLocationPointer.player.mustRelease)
                {
                    //release item
                    SlidePuzzleLocationPointer.player.mustRelease = true;
                    // Setting mustRelease at the same moment means that on the next frame this
                    // condition fails while the flag stays set, so the else branch clears answered
                    // again; one squeeze yields answered for a single Update.
                    answered = true;
                    count = 0;
                }
                else
                {
                    //otherwise, we are not answered
                    count = 0;
                    answered = false;
                }
            }
            else
            {
                //when standing on button, count until answered
                if (puzzle_enabled == true && triggerOn == true)
                {
                    count += Time.deltaTime;

                    // Strictly more than one second of continuous contact is needed. After that,
                    // count restarts, but answered stays true on later frames while the player
                    // remains on the button.
                    if (count > 1)
                    {
                        answered = true;
                        count = 0;
                    }
                }
                else
                {
                    count = 0;
                    answered = false;
                }
            }
        }

        //display the given number
        public void SetNumber(int number)
        {
            _numberText.text = number.ToString();
        }

        /// <summary>
        /// Enabling or disabling also clears contact, timer and answer, so a stale answer never
        /// carries over to a newly enabled button.
        /// </summary>
        public void setEnabled(bool ind)
        {
            puzzle_enabled = ind;
            triggerOn = false;
            count = 0;
            answered = false;
        }

        public bool isEnabled()
        {
            return puzzle_enabled;
        }

        public bool getAnsweredStatus()
        {
            return answered;
        }

        void OnTriggerStay2D(Collider2D other)
        {
            triggerOn = true;
        }

        void OnTriggerExit2D(Collider2D other)
        {
            // Leaving the button restarts the hold timer; answered itself is cleared by the next
            // Update, since the trigger condition then fails.
            triggerOn = false;
            count = 0;
        }
    }
}
