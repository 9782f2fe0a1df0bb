/*
 * A selectable card driven by cursor contact. Entering its 2D trigger starts a loading bar that
 * Update grows each frame. When the bar fills, or on the first frame if the dwell time is zero, or
 * on a press while force mode is on, the registered callback runs once and the bar resets.
 * TurnCard flips the card by squashing its y scale almost to zero, swapping between back and face
 * sprites, then stretching it back. Three LeanTween feedback animations report their end through
 * an optional callback. Callers set sprites, index, callback and dwell time after instantiating.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Games.ReachAndMatch
{
    public class ReachAndMatchCard : MonoBehaviour
    {
        /// <summary>
        /// Index 0 holds the back sprite and index 1 the face; SetSprites fills both slots.
        /// </summary>
        [SerializeField]
        private Sprite[] cardSprite = new Sprite[2];

        [SerializeField]
        private SpriteRenderer image;

        [SerializeField]
        private GameObject loadingBar;

        [Header("Correct Feedback (Glow and Grow)")]
        [SerializeField]
        private Color correctFeedbackColor = new(0.4f, 0.85f, 0.35f);
        [SerializeField]
        private float correctGrowScale = 1.18f;
        [SerializeField]
        private float correctAnimDuration = 0.4f;

        [Header("Incorrect Feedback (Gentle Shake)")]
        [SerializeField]
        private float shakeAmount = 0.25f;
        [SerializeField]
        private float shakeDuration = 0.35f;

        [Header("Time-Out Feedback (Flick Away)")]
        [SerializeField]
        private float flickRadius = 2.5f;
        [SerializeField]
        private float flickDuration = 0.5f;

        /// <summary>
        /// True while the face sprite is shown; SetSprites sets it to false and each flip toggles
        /// it halfway through.
        /// </summary>
        private bool showed = true;
        private bool triggerOn;
        /// <summary>
        /// While true, the bar does not fill over time, and only TryForceTrigger completes a
        /// selection.
        /// </summary>
        private bool forceEnabled;
        private float count;
        private float initScale = 1f;
        /// <summary>
        /// Dwell time in seconds; it stays 1.2 until SetDwellDuration overrides it.
        /// </summary>
        private float maxCount = 1.2f;
        private float initLoadingBarScale;
        /// <summary>
        /// Change of y scale per second during a flip; with a rest scale of 1, each half of the
        /// flip takes about 0.14 s.
        /// </summary>
        private float rotationSpeed = 7f;
        /// <summary>
        /// Stays −1 until SetIndex is called; matching compares these values between cards.
        /// </summary>
        private int index = -1;

        private Color initColor;
        private Action<ReachAndMatchCard> onLoadingBarCompleteCallback;

        private void Start()
        {
            // The x scale serves as the uniform rest scale for both the flip and the grow tween.
            initScale = transform.localScale.x;
            initLoadingBarScale = loadingBar.transform.localScale.x;
            initColor = image.color;
        }

        private void Update()
        {
            SelectionBar();
        }

        public void SetOnLoadingCompleteCallback(Action<ReachAndMatchCard> callback)
        {
            onLoadingBarCompleteCallback = callback;
        }

        public void SetDwellDuration(float seconds)
        {
            maxCount = seconds;
        }

        private IEnumerator RotateCard()
        {
            while (transform.localScale.y > 0.05f)
            {
                // Shrinks by one step per frame until y is at or below 0.05, which is the point
                // where the sprite is swapped.
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y - rotationSpeed * Time.deltaTime,
                    transform.localScale.z);
                yield return null;
            }

            // Swapping at the thinnest point hides the change of sprite.
            if (!showed)
            {
                image.sprite = cardSprite[1];
                showed = true;
            }
            else
            {
                image.sprite = cardSprite[0];
                showed = false;
            }

            while (transform.localScale.y < initScale)
            {
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y + rotationSpeed * Time.deltaTime,
                    transform.localScale.z);
                yield return null;
            }

            // The last growth step can overshoot, so y is clamped exactly to the rest scale.
            transform.localScale = new Vector3(transform.localScale.x, initScale, transform.localScale.z);
        }

        private void SelectionBar()
        {
            if (triggerOn)
            {
                if (forceEnabled)
                {
                    return;
                }

                // A zero or negative dwell fires on the first frame of contact and leaves the bar
                // empty.
                if (maxCount <= 0f)
                {
                    onLoadingBarCompleteCallback?.Invoke(this);
                    triggerOn = false;
                    loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, 0, loadingBar.transform.localScale.z);
                    return;
                }

                count += Time.deltaTime;
                // With a bar rest scale of 1 and maxCount 1.2, the bar is 0.5 after 0.6 s and
                // fires at 1.2 s; because the test is on scale reaching 1, a bar rest scale of 2
                // fires after maxCount / 2.
                float scale = initLoadingBarScale * count / maxCount;
                loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, scale, loadingBar.transform.localScale.z);
                if (scale >= 1)
                {
                    onLoadingBarCompleteCallback?.Invoke(this);
                    // Clearing triggerOn makes the callback fire only once per contact; a new
                    // contact is needed to fire again.
                    triggerOn = false;
                    loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, 0, loadingBar.transform.localScale.z);
                }
            }
            else
            {
                // Keeps the bar empty whenever there is no contact.
                loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, 0, loadingBar.transform.localScale.z);
            }
        }

        /// <summary>
        /// Any 2D collider starts the dwell; the other collider is not checked.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            triggerOn = true;
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            triggerOn = false;
            // Leaving resets progress, so the dwell has to be continuous.
            count = 0f;
        }

        public void SetSprites(Sprite sprite1, Sprite sprite2)
        {
            cardSprite[0] = sprite1;
            cardSprite[1] = sprite2;
            // Shows the back and marks the card as face-down.
            image.sprite = cardSprite[0];
            showed = false;
        }

        public void TurnCard()
        {
            StartCoroutine(RotateCard());
        }

        public bool IsShowed()
        {
            return showed;
        }

        public void SetForceEnabled(bool isForceEnabled)
        {
            forceEnabled = isForceEnabled;
        }

        public void TryForceTrigger()
        {
            // A forced press counts only while the cursor is inside and force mode is on.
            if (!triggerOn || !forceEnabled)
            {
                return;
            }

            onLoadingBarCompleteCallback?.Invoke(this);
            triggerOn = false;
            loadingBar.transform.localScale = new Vector3(loadingBar.transform.localScale.x, 0, loadingBar.transform.localScale.z);
        }

        public void SetIndex(int idx)
        {
            index = idx;
        }

        public int GetIndex()
        {
            return index;
        }

        public void SetColliderActive(bool enabled)
        {
            gameObject.GetComponent<Collider2D>().enabled = enabled;
            // Disabling also clears a pending contact so that no dwell can complete; enabling
            // leaves triggerOn unchanged.
            triggerOn &= enabled;
        }

        /// <summary>
        /// Correct-answer feedback: the card swells out briefly (overshoot = bounce) and flashes
        /// green, then settles back. Calls onComplete once the animation finishes.
        /// </summary>
        public void GlowAndGrowTween(Action onComplete = null)
        {
            LeanTween.cancel(gameObject);

            // Resetting to the rest scale first stops repeated calls from compounding the growth.
            transform.localScale = Vector3.one * initScale;
            LeanTween.scale(gameObject, Vector3.one * (initScale * correctGrowScale), correctAnimDuration)
                .setEase(LeanTweenType.easeOutElastic)
                .setOvershoot(0.6f)
                .setOnComplete(() =>
                {
                    // The second stage settles in half the duration and then calls onComplete, so
                    // the default total is 0.4 + 0.2 = 0.6 s.
                    LeanTween.scale(gameObject, Vector3.one * initScale, correctAnimDuration * 0.5f)
                        .setEase(LeanTweenType.easeOutSine)
                        .setOnComplete(onComplete);
                });

            // The colour flash runs in parallel: 40% of the duration toward green, then 60% back
            // to the starting colour.
            LeanTween.color(image.gameObject, correctFeedbackColor, correctAnimDuration * 0.4f)
                .setEase(LeanTweenType.easeOutQuad)
                .setOnComplete(() =>
                {
                    LeanTween.color(image.gameObject, initColor, correctAnimDuration * 0.6f)
                        .setEase(LeanTweenType.easeInQuad);
                });
        }

        /// <summary>
        /// Incorrect-answer feedback: a short side-to-side shake with no harsh snap.
        /// Calls onComplete once the animation finishes.
        /// </summary>
        public void ShakeTween(Action onComplete = null)
        {
            LeanTween.cancel(gameObject);
            // Offsets are applied to the x captured at the start rather than added up frame after
            // frame.
            float baseX = transform.localPosition.x;
            LeanTween.value(gameObject, 0f, shakeAmount, shakeDuration)
                .setEase(LeanTweenType.easeShake)
                .setOnUpdate((offset) =>
                {
                    Vector3 p = transform.localPosition;
                    p.x = baseX + offset;
                    transform.localPosition = p;
                })
                .setOnComplete(onComplete);
        }

        /// <summary>
        /// Time-out feedback: the card drifts off in a random direction and fades away.
        /// Calls onComplete once the animation finishes.
        /// </summary>
        public void FlickAwayTween(Action onComplete = null)
        {
            LeanTween.cancel(gameObject);
            // A random point inside a circle of flickRadius, so the drift distance ranges from 0
            // to 2.5 by default.
            Vector2 offset = UnityEngine.Random.insideUnitCircle * flickRadius;
            Vector3 target = transform.localPosition + (Vector3)offset;
            LeanTween.moveLocal(gameObject, target, flickDuration)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(onComplete);
            // The fade runs alongside the move, and only the move's completion calls onComplete.
            LeanTween.alpha(image.gameObject, 0f, flickDuration)
                .setEase(LeanTweenType.easeInQuad);
        }
    }
}
