/*
 * Turns a 2D trigger zone into an answer choice. While something stays inside it and mainScript
 * allows scoring, the choice becomes answered in one of two ways: at once on a squeeze in force
 * mode, or otherwise after totalTime seconds of dwell during which the object grows. The main
 * script polls getAnsweredStatus, which clears the flag, and can mark the choice wrong or Reset
 * it.
 */
using UnityEngine;

namespace Games.Puzzle
{
    public class PuzzleAnswer : MonoBehaviour
    {
        /// <summary>
        /// Dwell time in seconds while the trigger is occupied. It is not cleared on exit, so time
        /// from earlier entries adds up until an answer or Reset.
        /// </summary>
        public float count = 0;
        private bool answered;
        private float totalTime = 1f;
        private float scale_gain = 0.5f;
        private int index = -1;
        [SerializeField] private PuzzleMain mainScript;
        [SerializeField] private SpriteRenderer background;
        private Color32 startingColor = Color.white;
        private Color32 wrongColor = new Color32(255, 115, 115, 255);

        private bool triggerOn = false;

        private void Start()
        {
            if (mainScript.difficulty == Difficulty.Easy)
            {
                scale_gain = 0.3f;
            }
            else
            {
                scale_gain = 0.5f;
            }
        }

        private void Update()
        {
            if (mainScript.canScore && triggerOn)
            {
                if (Control.LocationPointer.handMovementScript.forceEnabled)
                {
                    if (mainScript.squeezing && !mainScript.mustRelease)
                    {
                        answered = true;
                        triggerOn = false;
                        count = 0.0f;
                    }
                }
                else
                {
                    count += Time.deltaTime;

                    // The per-frame scale factor grows with count, so growth speeds up: at gain
                    // 0.5, a delta time of 0.02 and count 0.5, the scale is multiplied by 1.005.
                    float scale_value = 1f + scale_gain * (Time.deltaTime * count / totalTime);
                    transform.localScale *= scale_value;

                    if (count > totalTime)
                    {
                        answered = true;
                        triggerOn = false;
                        count = 0.0f;
                    }
                }
            }
        }

        public void setIndex(int ind)
        {
            index = ind;
        }

        public int getIndex()
        {
            return index;
        }

        public bool getAnsweredStatus()
        {
            // Read-and-clear: a true result is reported once, and the flag stays false until the
            // next answer.
            bool status = answered;
            answered = false;
            return status;
        }

        public void SetWrongColor()
        {
            background.color = wrongColor;
        }

        public void Reset()
        {
            count = 0.0f;
            answered = false;
            background.color = startingColor;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            triggerOn = true;
        }
        
        private void OnTriggerExit2D(Collider2D other)
        {
            triggerOn = false;
        }
    }
}
