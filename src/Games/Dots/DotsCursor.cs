/*
 * Tracks which numbered point the player must touch next and reacts when the cursor's trigger
 * enters a collider tagged Point. DotsMain reads and resets currentPoint to detect a finished set.
 */
using UnityEngine;

namespace Games.Dots
{
    public class DotsCursor : MonoBehaviour
    {
        [SerializeField] DotsMain _dotsMain;

        public AudioClip correctClip;
        public AudioClip incorrectClip;
        AudioSource audio1;

        int currentPoint;
        int correct_touch;
        int incorrect_touch;
        // Start is called before the first frame update
        void Start()
        {
            audio1 = GetComponent<AudioSource>();
        }

        public void SetCurrentPoint(int number)
        {
            currentPoint = number;
        }
        public int GetCurrentPoint()
        {
            return currentPoint;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Point")
            {
                DotsPoint pointScript = other.gameObject.GetComponent<DotsPoint>();
                // Until point 0 is touched, touching any other point is ignored, with no penalty.
                if (currentPoint == 0 && pointScript.GetNumber() > 0) { return; }
                if (pointScript.GetNumber() == currentPoint)
                {
                    // A correct touch turns the point green, advances the expected number and adds
                    // 5 to the score.
                    correct_touch++;
                    audio1.PlayOneShot(correctClip, 1f);
                    pointScript.SetGreenSprite();
                    currentPoint++;
                    _dotsMain.AddScore(5);
                }
                else if(pointScript.GetNumber() > currentPoint)
                { 
                    // A point numbered higher than expected blinks red and plays the error clip.
                    // Touching a point already completed does nothing.
                    incorrect_touch++;
                    audio1.PlayOneShot(incorrectClip, 1f);
                    pointScript.SetRedBlink();
                }
            }
        }
    }
}
