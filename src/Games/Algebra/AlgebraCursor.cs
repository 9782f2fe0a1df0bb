/*
 * Fills a progress bar while the cursor's trigger rests on an AlgebraAnswer, and exposes the
 * hovered answer's index and an answered flag for a controller to poll. EnableCollision arms it,
 * and entering an answer then records that answer's index. After a delay, the bar's right inset
 * shrinks from cursor_size over CHANGE_COLOR_TIME seconds until answered is set. Leaving the
 * answer resets the timer and the bar. CorrectAnswer and IncorrectAnswer disarm the cursor, tint
 * it green or red, and empty the bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.Algebra
{
    public class AlgebraCursor : MonoBehaviour
    {
        public RectTransform cursorProgress;

        [SerializeField]
        private Image cursorSprite;

        private int collision_index = -1;

        private float timer;
        /// <summary>
        /// The first hover waits 1 second before the bar starts filling. Update only raises this
        /// value back to DELAY_VALUE, so later hovers wait 0.2 seconds. If the cursor leaves during
        /// the first second, the partly counted-down value is kept.
        /// </summary>
        private float initialDelay = 1f;
        private const float DELAY_VALUE = 0.2f;
        private const float CHANGE_COLOR_TIME = 0.8f;

        private int cursor_size = 250;

        private bool collision_enabled = false;
        private bool answered = false;

        private void Start()
        {
            cursorSprite = gameObject.GetComponent<Image>();

            // An offsetMax.x of -cursor_size insets the bar's right edge by the full cursor width,
            // which shows the bar as empty.
            cursorProgress.offsetMax = new Vector2(-cursor_size, cursorProgress.offsetMax.y);
            collision_index = -1;
            timer = 0f;
            cursorSprite.color = Color.white;
            collision_enabled = false;
            answered = false;
        }

        private void Update()
        {
            // The delay counts down only while the cursor is armed and over an answer. Otherwise
            // it is re-armed to at least DELAY_VALUE for the next hover.
            if(collision_index > -1 && collision_enabled)
            {
                if(initialDelay > 0)
                {
                    initialDelay -= Time.deltaTime;
                }
                else
                {
                    CalculateLoadingBar();
                }
            }
            else
            {
                if(initialDelay < DELAY_VALUE)
                {
                    initialDelay = DELAY_VALUE;
                }
            }
        }

        /// <summary>
        /// The inset falls linearly with hover time. At timer 0.4 it is 250 - 250*(0.4/0.8) = 125,
        /// and at 0.8 it reaches 0.
        /// </summary>
        private void CalculateLoadingBar()
        {
            timer += Time.deltaTime;

            float newSize = cursor_size - cursor_size*(timer/CHANGE_COLOR_TIME);
            
            // Once the computed inset drops below the bar's offsetMax.y, the inset is held at that
            // value and the answer counts as chosen. The timer keeps running, so answered stays
            // true until it is reset.
            if (newSize < cursorProgress.offsetMax.y)
            {
                newSize = cursorProgress.offsetMax.y;
                answered = true;
            }

            // The cast truncates toward zero, so the inset moves in whole units.
            cursorProgress.offsetMax = new Vector2(-(int)newSize, cursorProgress.offsetMax.y);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (collision_enabled)
                collision_index = other.gameObject.GetComponent<AlgebraAnswer>().GetIndex();
        }

        /// <summary>
        /// Leaving an answer while armed cancels the fill. The next answer therefore starts from an
        /// empty bar, although initialDelay is not reset here.
        /// </summary>
        private void OnTriggerExit2D(Collider2D other)
        {
            if (collision_enabled)
            {
                collision_index = -1;
                timer = 0f;
                cursorSprite.color = Color.white;
                cursorProgress.offsetMax = new Vector2(-cursor_size, cursorProgress.offsetMax.y);
            }
        }

        public int GetCollisionIndex()
        {
            return collision_index;
        }

        public bool GetIfAnswered()
        {
            return answered;
        }

        /// <summary>
        /// Arms the cursor for a new question and clears the previous result. The timer and bar
        /// inset are left as they are.
        /// </summary>
        public void EnableCollision()
        {
            collision_enabled = true;
            answered = false;
            collision_index = -1;

            cursorSprite.color = Color.white;
        }

        public void CorrectAnswer()
        {
            collision_enabled = false;
            answered = false;
            collision_index = -1;
            timer = 0f;

            cursorSprite.color = Color.green;
            cursorProgress.offsetMax = new Vector2(-cursor_size, cursorProgress.offsetMax.y);
        }

        public void IncorrectAnswer()
        {
            collision_enabled = false;
            answered = false;
            collision_index = -1;
            timer = 0f;

            cursorSprite.color = Color.red;
            cursorProgress.offsetMax = new Vector2(-cursor_size, cursorProgress.offsetMax.y);
        }
    }
}
